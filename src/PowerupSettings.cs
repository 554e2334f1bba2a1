/*
 * Holds the tunable powerup data as a single ScriptableObject asset, reached through a lazily
 * loaded static instance. It decides whether a powerup spawns at all and, if so, which of the
 * types allowed by a flag mask, using a roll weighted on each type's spawnRate. initialize sets up
 * the upgrade dictionary first and then each data block.
 */
using UnityEngine;

public class PowerupSettings : ScriptableObject
{
	private const string ASSET_NAME = "PowerupSettings";
	private const string ASSET_PATH = "Resources";
	private const string ASSET_EXTENSION = ".asset";
	
	private static PowerupSettings mInstance;
	
	public static PowerupSettings instance
	{
		get
		{
			if( mInstance == null )
			{
				// Loads the asset named PowerupSettings from a Resources folder. If none exists,
				// an in-memory instance with field defaults is created, and either result is
				// cached for later calls.
				mInstance = Resources.Load( ASSET_NAME ) as PowerupSettings;

				if( mInstance == null )
				{
					mInstance = ScriptableObject.CreateInstance<PowerupSettings>();
				}
			}
			return mInstance;
		}
	}

    public void initialize()
	{
        PowerupUpgradeManager.instance.setupUpgradeDataDictionary();

        mShieldData.initialze();
        mRageChargeRateEnchanceData.initialze();
        mCoinMagnetData.initialze();
        mCoinMultiplierData.initialze();
        mSuperBikeData.initialze();
	}

    public PowerupbuffData_Shield mShieldData;
    public PowerupbuffData_RageChargeRateEnhance mRageChargeRateEnchanceData;
    public PowerupbuffData_CoinMagnet mCoinMagnetData;
    public PowerupbuffData_CoinMultiplier mCoinMultiplierData;
    public PowerupbuffData_SuperBike mSuperBikeData;

    public GameObject[] mPowerupPrefabs;

    public float mDefaultSpawnRate = 0.5f;
    public bool canSpawn()
    {
        // A uniform roll in [0, 1]. With the default rate of 0.5 about half of the calls succeed,
        // and a rate of 0 never does.
        float _randNum = Random.Range(0, 1.0f);
        return _randNum < mDefaultSpawnRate;
    }

    public PowerupType randomPowerupForType(PowerupType flags)
    {
        float _sum = 0f;
        if ((flags & PowerupType.Shield) != 0)
        {
            _sum += mShieldData.spawnRate;
        }

        if ((flags & PowerupType.RageMeterChargeRateUp) != 0)
        {
            _sum += mRageChargeRateEnchanceData.spawnRate;
        }

        if ((flags & PowerupType.CoinMagnet) != 0)
        {
            _sum += mCoinMagnetData.spawnRate;
        }

        if ((flags & PowerupType.CoinMultiplier) != 0)
        {
            _sum += mCoinMultiplierData.spawnRate;
        }

        // Weighted pick: with Shield at 1 and CoinMagnet at 3 both flagged, the sum is 4. A roll
        // of 2.5 leaves 1.5 after Shield and -1.5 after CoinMagnet, so CoinMagnet is returned.
        // Only these four types are weighed, and a mask that selects none of them returns 0.
        float _randNum = Random.Range(0, _sum);
        if ((flags & PowerupType.Shield) != 0)
        {
            _randNum -= mShieldData.spawnRate;
            if (_randNum < 0)
            {
                return PowerupType.Shield;
            }
        }

        if ((flags & PowerupType.RageMeterChargeRateUp) != 0)
        {
            _randNum -= mRageChargeRateEnchanceData.spawnRate;
            if (_randNum < 0)
            {
                return PowerupType.RageMeterChargeRateUp;
            }
        }

        if ((flags & PowerupType.CoinMagnet) != 0)
        {
            _randNum -= mCoinMagnetData.spawnRate;
            if (_randNum < 0)
            {
                return PowerupType.CoinMagnet;
            }
        }

        if ((flags & PowerupType.CoinMultiplier) != 0)
        {
            _randNum -= mCoinMultiplierData.spawnRate;
            if (_randNum < 0)
            {
                return PowerupType.CoinMultiplier;
            }
        }

        return 0;
    }
}
