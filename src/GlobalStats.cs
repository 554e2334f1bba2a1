/*
 * Lifetime gameplay totals and records, kept in one instance and stored through SecuredPlayerPrefs
 * as a hashtable under "GlobalStats". The constructor reads every field back when the key exists.
 * addRun folds one finished run into the totals, keeps the largest distance and play time, counts
 * the run and saves at once. Keys pair one-to-one between the constructor and save. mBestScore is
 * loaded and saved here, but addRun does not change it.
 */
using UnityEngine;
using System.Collections;
using Soomla.Store;
using System;

public class GlobalStats
{
    private static GlobalStats sGlobalStats;

    /// <summary>
    /// Distance and play time are floats summed per run; every other counter is an int.
    /// </summary>
    public float mTotalDistanceTraveled;
    public float mLongestDistanceTraveled;
    public float mTotalPlayTime;
    public float mLongestPlayTime;
    public int mTotalPlaythrough;
    public int mTotalJump;
    public int mTotalCoinsCollected;
    public int mTotalEnemiesKilled;
    public int mTotalDestructiblesDestroyed;
    public int mBestScore;
    public int mTotalPowerupPickedUp;
    public int mTotalBulletDeflected;

    // Fail stats
    public int mTotalDoubleJump;
    public int mTotalFireBarrelDestroyed;
    public int mTotalPillarTrapDestroyed;
    public int mTotalMineDestroyed;
    public int mTotalTrapTriggered;
    public int mTotalSuperExecuted;
    public int mTotalRevive;
    public int mTotalGetBurned;
    public int mTotalDieToLava;
    public int mTotalBikeCrashed;

    /// <summary>
    /// Fields stay at zero when nothing has been saved yet.
    /// </summary>
    private GlobalStats()
    {   
        if ( !SecuredPlayerPrefs.hasKey("GlobalStats") )
        {
            return;
        }

        Hashtable hash = SecuredPlayerPrefs.getHashtable( "GlobalStats", null );
        // Each cast unboxes a double first, so every stored number must come back as a boxed
        // double, and the float or int conversion happens after that; for example, 42.0 becomes
        // the int 42. A missing key gives null, and a box of another type fails the cast; either
        // way an exception is thrown. Fields assigned before the failing line keep their loaded
        // values while the rest stay zero, so the order of these lines decides what survives.
        try
        {
            mTotalDistanceTraveled = (float)(double)hash["totDist"];
            mLongestDistanceTraveled = (float)(double)hash["longestDist"];
            mLongestPlayTime = (float)(double)hash["longestPlayTime"];
            mTotalPlayTime = (float)(double)hash["totPlayTime"];
            mTotalPlaythrough = (int)(double)hash["totPlaythrough"];
            mTotalJump = (int)(double)hash["totJump"];
            mTotalCoinsCollected = (int)(double)hash["totCoins"];
            mTotalEnemiesKilled = (int)(double)hash["totEnemies"];
            mTotalDestructiblesDestroyed = (int)(double)hash["totDestroyed"];
            mBestScore = (int)(double)hash["bestScore"];
            mTotalPowerupPickedUp = (int)(double)hash["totPowerupPickup"];
            mTotalBulletDeflected = (int)(double)hash["totalBulletDeflected"];

            mTotalDoubleJump = (int)(double)hash["totDoubleJump"];
            mTotalFireBarrelDestroyed = (int)(double)hash["totFireBarrelDestroyed"];
            mTotalPillarTrapDestroyed = (int)(double)hash["totPillarTrapDestroyed"];
            mTotalMineDestroyed = (int)(double)hash["totMineDestroyed"];
            mTotalTrapTriggered = (int)(double)hash["totTrapTriggered"];
            mTotalSuperExecuted = (int)(double)hash["totSuperExecuted"];
            mTotalRevive = (int)(double)hash["totRevive"];
            mTotalGetBurned = (int)(double)hash["totGetBurned"];
            mTotalDieToLava = (int)(double)hash["totDieToLava"];
            mTotalBikeCrashed = (int)(double)hash["totBikeCrashed"];
        }
        catch (System.Exception ex)
        {
            // Only the message is logged; a later save writes the partly loaded fields back over
            // the stored table.
            Debug.Log(ex.Message);
        }   
    }

    public static GlobalStats instance
    {
        get
        {
            if (sGlobalStats == null)
            {
                sGlobalStats = new GlobalStats();
            }
            return sGlobalStats;
        }
    }

    /// <summary>
    /// Adds a finished run's counters (GameManager's, field for field) and saves.
    /// </summary>
    public void addRun(GameManager run)
    {
        // Totals add the run's values and records keep the larger value: with a longest distance
        // of 120 and a run of 95, the total grows by 95 and the record stays 120.
        mTotalDistanceTraveled += run.DistanceTraveled;
        mLongestDistanceTraveled = Mathf.Max(mLongestDistanceTraveled, run.DistanceTraveled);
        mTotalPlayTime += run.TimeElapsedSinceGameStarted;
        mLongestPlayTime = Mathf.Max(mLongestPlayTime, run.TimeElapsedSinceGameStarted);
        // Each call counts one playthrough, so passing the same run twice counts it twice.
        mTotalPlaythrough++;
        mTotalJump += run.JumpsExecuted;
        mTotalCoinsCollected += run.CoinsCollected;
        mTotalEnemiesKilled += run.EnemiesKilled;
        mTotalDestructiblesDestroyed += run.DestructibleDestroyed;
        mTotalPowerupPickedUp += run.PowerupPickedUp;
        mTotalBulletDeflected += run.BulletDeflected;
        mTotalDoubleJump += run.DoubleJumpsExecuted;
        mTotalFireBarrelDestroyed += run.FireBarrelDestroyed;
        mTotalPillarTrapDestroyed += run.PillarTrapDestroyed;
        mTotalMineDestroyed += run.MineDestroyed;
        mTotalTrapTriggered += run.TrapTriggered;
        mTotalSuperExecuted += run.SuperExecuted;
        mTotalRevive += run.RevivedCount;
        mTotalGetBurned += run.GetBurnedCount;
        mTotalDieToLava += run.DieToLavaCount;
        mTotalBikeCrashed += run.BikeCrashedCount;
        // Every run causes one write to storage.
        save();
    }

    public void save()
    {
        // Each key here must match the one the constructor reads; a key renamed on one side leaves
        // that field and every later one unread on the next load.
        Hashtable hash = new Hashtable();
        hash["totDist"] = mTotalDistanceTraveled;       
        hash["longestDist"] = mLongestDistanceTraveled;       
        hash["totPlayTime"] = mTotalPlayTime; 
        hash["longestPlayTime"] = mLongestPlayTime; 
        hash["totPlaythrough"] = mTotalPlaythrough;     
        hash["totJump"] = mTotalJump;                
        hash["totCoins"] = mTotalCoinsCollected;   
        hash["totEnemies"] = mTotalEnemiesKilled;            
        hash["totDestroyed"] = mTotalDestructiblesDestroyed;       
        hash["bestScore"] = mBestScore;            
        hash["totPowerupPickup"] = mTotalPowerupPickedUp;            
        hash["totalBulletDeflected"] = mTotalBulletDeflected;
        hash["totDoubleJump"] = mTotalDoubleJump;
        hash["totFireBarrelDestroyed"] = mTotalFireBarrelDestroyed;
        hash["totPillarTrapDestroyed"] = mTotalPillarTrapDestroyed;
        hash["totMineDestroyed"] = mTotalMineDestroyed;
        hash["totTrapTriggered"] = mTotalTrapTriggered;
        hash["totSuperExecuted"] = mTotalSuperExecuted;
        hash["totRevive"] = mTotalRevive;
        hash["totGetBurned"] = mTotalGetBurned;
        hash["totDieToLava"] = mTotalDieToLava;
        hash["totBikeCrashed"] = mTotalBikeCrashed;

        SecuredPlayerPrefs.setHashtable("GlobalStats", hash);
        SecuredPlayerPrefs.save();
    }
}
