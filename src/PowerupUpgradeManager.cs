/*
 * Keeps an upgrade level for each powerup, stored through SecuredPlayerPrefs as a name-to-level
 * hashtable, plus a flat table of each powerup's values at its current level.
 * setupUpgradeDataDictionary reloads the levels and rebuilds that table from UpgradeSettings, and
 * getVariable reads from it. setPowerupLevel changes only memory, so a save and a rebuild are
 * needed before getVariable reflects a new level.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class PowerupUpgradeManager
{
    private const string SAVE_KEY = "UpgradeStatus";

    private static PowerupUpgradeManager sInstance;

    private Hashtable mUpgradeStatus;

    public Dictionary<string, string> mUpgradeDataDictionary = new Dictionary<string, string>();

    public PowerupUpgradeManager()
    {
        loadUpgradeStatus();
    }

    public static PowerupUpgradeManager instance
    {
        get
        {
            if (sInstance == null)
            {
                sInstance = new PowerupUpgradeManager();
            }
            return sInstance;
        }
    }

    public void saveAsDefault()
    {
        mUpgradeStatus = new Hashtable();
        foreach (PowerupData data in UpgradeSettings.instance.mPowerupDataList)
        {
            // Levels are read with Convert.ToInt32, so a level reads back whether it is boxed as
            // int or as double.
            mUpgradeStatus[data.mName] = 0;
        }
        save();
    }

    public void save()
    {
        SecuredPlayerPrefs.setHashtable(SAVE_KEY, mUpgradeStatus);
        SecuredPlayerPrefs.save();
    }

    public void loadUpgradeStatus()
    {
        // With no SocialManager or no login, the saved levels are replaced by zeros before they
        // are read.
        if (!SecuredPlayerPrefs.hasKey(SAVE_KEY) ||
            (Social.SocialManager.Instance == null || Social.SocialManager.Instance.IsLoggedIn == false))
        {
            saveAsDefault();
        }

        mUpgradeStatus = SecuredPlayerPrefs.getHashtable(SAVE_KEY, null);
    }

    public void setupUpgradeDataDictionary()
    {
        loadUpgradeStatus();

        mUpgradeDataDictionary.Clear();

        // Powerups
        foreach (PowerupData data in UpgradeSettings.instance.mPowerupDataList)
        {
            string powerupName = data.mName;
            // The level indexes each data row: level 2 picks the third entry, so every row needs
            // more entries than the highest level.
            int level = Convert.ToInt32(mUpgradeStatus[powerupName]);
            foreach (PowerupData.Data d in data.mData)
            {
                if (d.keyword == "LEVEL")
                {
                    continue;
                }
                // Powerup "A" with keyword "B" becomes "A_B"; Add throws if two rows produce the
                // same key.
                string key = powerupName + "_" + d.keyword;
                mUpgradeDataDictionary.Add(key, d.data[level]);
            }
        }
    }

    public void setPowerupLevel(string powerupName, int level)
    {
        mUpgradeStatus[powerupName] = level;
    }

    /// <summary>
    /// An unknown name gives null, which Convert.ToInt32 turns into 0.
    /// </summary>
    public int getPowerupLevel(string powerupName)
    {
        return Convert.ToInt32(mUpgradeStatus[powerupName]);
    }

    /// <summary>
    /// Reads only the table built by setupUpgradeDataDictionary; before that runs, every lookup
    /// falls back to "0".
    /// </summary>
    public string getVariable(string powerupName, string variableName)
    {
        string key = powerupName + "_" + variableName;
        if (mUpgradeDataDictionary.ContainsKey(key))
        {
            return mUpgradeDataDictionary[key];
        }
        else
        {
            Debug.Log(string.Format("{0} keyword for {1} not found. 0 is returned.", variableName, powerupName));
            return "0";
        }
    }
}
