/*
 * Serializable description of one upgradeable powerup, holding localization keys, per-level prices
 * and achievement IDs, and keyword tables that fill the description's placeholders.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class PowerupData
{
    [System.Serializable]
    public class Data
    {
        public string keyword;
        public List<string> data;
    }

    public string mName = "Shield";
    public string mDisplayName = "UpgradeShield";
    public string mDescription = "Level {LEVEL} - Increase duration by {DURATION}%";
    public string mSpriteName = "shield upgrade icon";

    public List<Data> mData = null;
    public List<int> mPrice = null;
    public List<string> mAchievementID = null;

    public string displayName
    {
        get
        {
            return LanguageManager.Instance.GetTextValue(this.mDisplayName);
        }
    }

    public string getDescriptionForLevel(int level)
    {
        string description = LanguageManager.Instance.GetTextValue(this.mDescription);
        foreach (var data in this.mData)
        {
            // Every entry's list is indexed by level, so level must be below each list's count and
            // mData must be non-null. For example, keyword "DURATION" with data ["10","20"] at
            // level 1 replaces "{DURATION}" with "20".
            description = description.Replace("{" + data.keyword + "}", data.data[level]);
        }
        return description;
    }
}
