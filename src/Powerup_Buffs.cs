/*
 * Holds serializable settings for each powerup buff. A shared base keeps the name, colour, effect
 * clip, spawn rate and duration. Each upgradable value is read lazily from PowerupUpgradeManager
 * by the buff's name and a key. If the upgrade value converts to 0, the serialized default is used
 * instead. A cached 0 means "not loaded", and initialze clears the caches so the next read queries
 * the upgrade manager again.
 */
using UnityEngine;
using System;

[Serializable]
public class PowerupBuffData
{
    /// <summary>
    /// Doubles as the lookup key passed to PowerupUpgradeManager.getVariable.
    /// </summary>
    public string mName = "PowerupbuffData";

    [SerializeField]
    Color mOverlayColor = Color.white;
    public Color overlayColor { get { return mOverlayColor; } }

    [SerializeField]
    string mEffectClipName = String.Empty;
    public string effectClipName{get{return mEffectClipName ;}}

    [SerializeField]
    float mSpawnRate = 1;
    public float spawnRate { get { return mSpawnRate; } }

    [SerializeField]
    float mDuration = 5;
    /// <summary>
    /// 0 means not loaded yet. A loaded value of 0 can't be cached, because 0 always falls back to
    /// mDuration.
    /// </summary>
    float _duration = 0;
    public float duration
    {
        get
        {
            if (_duration == 0)
            {
                // For example, an upgrade value of "8" gives 8 seconds, while 0 (or a null value,
                // which Convert turns into 0) falls back to mDuration, 5 by default. The Debug.Log
                // below runs on every read, cached or not.
                float tmp_duration = Convert.ToSingle(PowerupUpgradeManager.instance.getVariable(mName,"DURATION"));
                _duration = tmp_duration == 0 ? mDuration : tmp_duration;
            }
            Debug.Log(string.Format("{0} - duration : {1}s", mName, _duration));
            return _duration;
        }
    }
    


    public PowerupBuffData(string name, float spawnRate, float duration = 5)
    {
        mName = name;
        mSpawnRate = spawnRate;
        mDuration = duration;
    }

    /// <summary>
    /// Call this when upgrade values may have changed, so the next duration read queries them
    /// again.
    /// </summary>
    public virtual void initialze()
    {
        _duration = 0;
    }
}

[Serializable]
public class PowerupbuffData_Shield : PowerupBuffData
{
    [SerializeField]
    int mBlockCount = 1;
    int _blockCount = 0;
    public int blockCount 
    {
        get
        {if (_blockCount == 0)
            {
                int tmp_blockCount = Convert.ToInt32(PowerupUpgradeManager.instance.getVariable(mName, "BLOCK_COUNT"));
                // Same scheme as duration: a zero from the "BLOCK_COUNT" lookup falls back to
                // mBlockCount.
                _blockCount = tmp_blockCount == 0 ? mBlockCount : tmp_blockCount;
            }
            Debug.Log(string.Format("{0} - block count: {1}", mName, _blockCount));
            return _blockCount;
        }            
    }

    public PowerupbuffData_Shield()
        : base("Shield", 0.1f, 5)
    {
        
    }

    public override void initialze()
    {
        base.initialze();
        _blockCount = 0;
    }
}

[Serializable]
public class PowerupbuffData_RageChargeRateEnhance : PowerupBuffData
{
    [SerializeField]
    float mRageChargeRate = 2;
    float _rageChargeRate = 0;
    public float rageChargeRate
    {
        get
        {
            if (_rageChargeRate == 0)
            {
                float tmp_rageChargeRate = Convert.ToSingle(PowerupUpgradeManager.instance.getVariable(mName, "RATE_INCREMENT"));
                // Falls back to mRageChargeRate (2) when the "RATE_INCREMENT" value converts to 0.
                _rageChargeRate = tmp_rageChargeRate == 0 ? mRageChargeRate : tmp_rageChargeRate;
            }
            Debug.Log(string.Format("{0} - enhance rate : {1}", mName, _rageChargeRate));
            return _rageChargeRate;
        }
    }



    public PowerupbuffData_RageChargeRateEnhance()
        : base("RageCharge Rate Enhance", 0.4f, 5)
    {
        
    }

    public override void initialze()
    {
        base.initialze();
        _rageChargeRate = 0;
    }
}

[Serializable]
public class PowerupbuffData_CoinMagnet : PowerupBuffData
{
    [SerializeField]
    float mMagnetRadius = 5;
    /// <summary>
    /// Unlike the other values, the radius is never looked up in the upgrade manager; it is always
    /// the serialized value.
    /// </summary>
    public float magnetRadius { get { return mMagnetRadius; } }

    public PowerupbuffData_CoinMagnet()
        : base("Coin Magnet", 0.4f, 5)
    {
        
    }
}

[Serializable]
public class PowerupbuffData_CoinMultiplier : PowerupBuffData
{
    [SerializeField]
    int mMultiplierRate = 2;
    /// <summary>
    /// Starts at 2, not 0, so reads before the first initialze return 2 without asking the upgrade
    /// manager.
    /// </summary>
    int _multiplierRate = 2;
    public int multiplierRate
    {
        get {
            if (_multiplierRate == 0)
            {
                int tmp_multiplierRate = Convert.ToInt32(PowerupUpgradeManager.instance.getVariable(mName, "MULTIPLIER_RATE"));
                _multiplierRate = tmp_multiplierRate == 0 ? mMultiplierRate : tmp_multiplierRate;
            }
            Debug.Log(string.Format("{0} - multiplier rate : {1}", mName, _multiplierRate));
            return _multiplierRate; 
        }
    }

    public PowerupbuffData_CoinMultiplier()
        : base("Coin Multiplier", 0.4f, 5)
    {
    }

    public override void initialze()
    {
        base.initialze();
        // After this, the next multiplierRate read uses the "MULTIPLIER_RATE" upgrade value, or
        // mMultiplierRate if that converts to 0.
        _multiplierRate = 0;
    }
}

[Serializable]
public class PowerupbuffData_SuperBike : PowerupBuffData
{
    [SerializeField]
    int mCrashCount = 1;
    /// <summary>
    /// Starts at 1, so crashCount returns 1 until initialze sets it to 0 and forces a lookup of
    /// "CRASH_COUNT".
    /// </summary>
    int _crashCount = 1;
    public int crashCount 
    {
        get 
        {
            if (_crashCount == 0)
            {
                int tmp_crashCount = Convert.ToInt32(PowerupUpgradeManager.instance.getVariable(mName, "CRASH_COUNT"));
                _crashCount = tmp_crashCount == 0 ? mCrashCount : tmp_crashCount;
            }
            Debug.Log(string.Format("{0} - crash count : {1}", mName, _crashCount));
            return _crashCount;
        } 
    }

    /// <summary>
    /// Passes a spawn rate of 0 to the base, where other buffs pass 0.1 or 0.4.
    /// </summary>
    public PowerupbuffData_SuperBike():base("Super Bike", 0, 5)
    {
    }

    public override void initialze()
    {
        base.initialze();
        _crashCount = 0;
    }
}
