/*
 * Process-wide settings from two sources. Sound, the selected character and level, and the last FB
 * share time are read from PlayerPrefs as JSON under "GlobalSettings" when the instance is first
 * requested, and save writes all four back. setGlobalSettingsFromQuery applies a key/value table
 * from elsewhere. Ad intervals and the minimum playable version are held here only in memory, and
 * the FB share reward fields are pushed into Social.SocialManager.
 */
using UnityEngine;
using System.Collections;
using System;

public class GlobalSettings
{
    private Hashtable mGlobalSettingsFromQuery = null;
    private string mMinPlayableVersion = null;

    private static GlobalSettings sGlobalSettings;

    public bool mSound = true;
    public string mCharacterSelected = "X";
    public string mLevelSelected = "DestroyedTown";
    /// <summary>
    /// Starts 100 days back, so with no saved value the last share reads as long past.
    /// </summary>
    public DateTime mLastFBShareDateTime = DateTime.Now.AddDays(-100);

    private GlobalSettings()
    {
        // With no saved entry, every field keeps its initializer.
        if (!PlayerPrefs.HasKey("GlobalSettings"))
        {
            return;
        }

        Hashtable hash = MiniJsonExtensions.hashtableFromJson(PlayerPrefs.GetString("GlobalSettings"));
        mSound = (bool)hash["sound"];
        mCharacterSelected = (string)hash["characterSel"];
        mLevelSelected = (string)hash["levelSel"];
        // Entries without this key keep the default time.
        if (hash.ContainsKey("lastFBShare"))
            mLastFBShareDateTime = DateTime.FromBinary(Convert.ToInt64((string)hash["lastFBShare"]));
    }

    public static GlobalSettings instance
    {
        get
        {
            if (sGlobalSettings == null)
            {
                sGlobalSettings = new GlobalSettings();
            }
            return sGlobalSettings;
        }
    }

    public void save()
    {
        Hashtable hash = new Hashtable();
        hash["sound"] = mSound;
        hash["characterSel"] = mCharacterSelected;
        hash["levelSel"] = mLevelSelected;
        // The binary DateTime form is stored as a string so the 64-bit value never passes through
        // a double, which cannot hold every 64-bit integer exactly; the constructor parses it back
        // with Convert.ToInt64.
        hash["lastFBShare"] = mLastFBShareDateTime.ToBinary().ToString();

        PlayerPrefs.SetString("GlobalSettings", MiniJsonExtensions.toJson(hash));
        PlayerPrefs.Save();
    }

    int mStartGameAdsInterval = 3;
    int mEndGameAdsInterval = 3;

    public int startGameAdsInterval { get { return mStartGameAdsInterval; } }
    public int endGameAdsInterval { get { return mEndGameAdsInterval; } }

    public Hashtable globalSettingsFromQuery { get { return mGlobalSettingsFromQuery; } }
    public string minPlayableVersion { get { return mMinPlayableVersion; } }

    /// <summary>
    /// The table is kept as given, even when null. A null table changes nothing else, and unknown
    /// keys are ignored.
    /// </summary>
    public void setGlobalSettingsFromQuery(Hashtable hashtable)
    {
        mGlobalSettingsFromQuery = hashtable;
        if (hashtable == null) return;

        foreach (string key in hashtable.Keys)
        {
            switch (key)
            {
                case "StartGameAdsInterval":
                    // Convert.ToInt32 rounds a double to the nearest integer, with halves going to
                    // the even one: 3.7 gives 4 and 2.5 gives 2.
                    mStartGameAdsInterval = Convert.ToInt32(hashtable[key]);
                    break;
                case "EndGameAdsInterval":
                    mEndGameAdsInterval = Convert.ToInt32(hashtable[key]);
                    break;
                case "MinPlayableVersion":
                    mMinPlayableVersion = Convert.ToString(hashtable[key]);
                    break;
                case "FBShareRewardEnable":
                    Social.SocialManager.Instance.mFBShareRewardEnable = Convert.ToBoolean(hashtable[key]);
                    break;
                case "FBShareRewardType":
                    // Matching ignores case and looks for a substring: "Gems" or "GEM_PACK" pick
                    // Gems, and any other text, such as "coins", picks Coin.
                    string rewardType = ((string)hashtable[key]);
                    rewardType = rewardType.ToLower();
                    if (rewardType.Contains("gem"))
                    {
                        Social.SocialManager.Instance.mFBShareReward.mType = Social.Challenge.RewardType.Gems;
                    }
                    else
                    {
                        Social.SocialManager.Instance.mFBShareReward.mType = Social.Challenge.RewardType.Coin;
                    }
                    break;
                case "FBShareRewardAmount":
                    // Unlike the Convert calls above, this cast needs a boxed double and
                    // truncates: 12.9 gives 12.
                    Social.SocialManager.Instance.mFBShareReward.mAmount = (int)(double)hashtable[key];
                    break;
            }
        }
    }
}
