/*
 * Lock state per level name, kept in a list and stored through SecuredPlayerPrefs as a
 * name-to-bool hashtable under "LevelStats". On first use with nothing saved, reset writes two
 * locked levels; otherwise load rebuilds the list from the table. Unlocking clears one level's
 * flag, revalidates achievements and saves.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Soomla.Store;

public class LevelStats
{
    public class LevelDetails
    {
        public string mName = string.Empty;
        public bool mIsLocked;

        public LevelDetails(string name, bool isLocked)
        {
            mName = name;
            mIsLocked = isLocked;
        }
    }

    private static LevelStats sInstance;

    public List<LevelDetails> mLevelDetailsList = new List<LevelDetails>();

    private LevelStats()
    {
        load();
    }

    public static LevelStats instance
    {
        get
        {
            if (sInstance == null)
            {
                sInstance = new LevelStats();
            }
            return sInstance;
        }
    }

    public void reset()
    {
        mLevelDetailsList.Clear();
        mLevelDetailsList.Add( new LevelDetails( "AbandonedSchool", true) );
        mLevelDetailsList.Add( new LevelDetails( "DestroyedCity", true) );

        save();
    }

    /// <summary>
    /// Names not in the list count as locked.
    /// </summary>
    public bool isLevelLocked(string LevelName)
    {
        foreach (LevelDetails details in mLevelDetailsList)
        {
            if (details.mName == LevelName)
            {
                return details.mIsLocked;
            }
        }

        return true;
    }

    /// <summary>
    /// Only the first matching entry changes. An unknown name changes nothing but still triggers
    /// the achievement check and a save.
    /// </summary>
    public void unlockLevel(string LevelName)
    {
        foreach (LevelDetails details in mLevelDetailsList)
        {
            if (details.mName == LevelName)
            {
                details.mIsLocked = false;
                break;
            }
        }

        AchievementRuleHandler.instance.validateActiveAchievments(false);

        save();
    }

    public void save()
    {
        Hashtable hash = new Hashtable();
        foreach (LevelDetails details in mLevelDetailsList)
        {
            // Entries with the same name collapse to the flag of the last one.
            hash[details.mName] = details.mIsLocked;
        }

        SecuredPlayerPrefs.setHashtable("LevelStats", hash);
        SecuredPlayerPrefs.save();
    }

    private void load()
    {
        if ( !SecuredPlayerPrefs.hasKey("LevelStats") )
        {
            reset();
            return;
        }

        Hashtable hash = SecuredPlayerPrefs.getHashtable("LevelStats", null);
        // Hashtable enumeration order is not defined, so the loaded list may come back in a
        // different order from the one reset builds.
        foreach (System.Collections.DictionaryEntry dictionaryEntry in hash)
        {
            mLevelDetailsList.Add(new LevelDetails((string)dictionaryEntry.Key, (bool)dictionaryEntry.Value));
        }
    }


}
