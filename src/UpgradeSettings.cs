/*
 * Holds the list of powerup definitions as a singleton asset loaded lazily from Resources, and
 * looks a powerup up by name.
 */
using UnityEngine;
using System.Collections.Generic;

public class UpgradeSettings : ScriptableObject
{
    public List<PowerupData> mPowerupDataList = new List<PowerupData>();

    private const string ASSET_NAME = "UpgradeSettings";
    private const string ASSET_PATH = "Resources";
    private const string ASSET_EXTENSION = ".asset";

    public static UpgradeSettings instance
    {
        get
        {
            if(mInstance == null)
            {
                // If no "UpgradeSettings" asset is found, an empty in-memory instance is created
                // so callers never receive null.
                mInstance = Resources.Load(ASSET_NAME) as UpgradeSettings;
                if (mInstance == null)
                {
                    mInstance = ScriptableObject.CreateInstance<UpgradeSettings>();
                }
            }

            return mInstance;
        }
    }

    /// <summary>
    /// Linear search by mName that returns the first match, or null when no entry has that name.
    /// </summary>
    public PowerupData getPowerupData(string powerupName)
    {
        foreach(var data in mPowerupDataList)
        {
            if (data.mName == powerupName)
            {
                return data;
            }
        }

        return null;
    }

    private static UpgradeSettings mInstance = null;

}
