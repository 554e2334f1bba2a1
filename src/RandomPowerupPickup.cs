/*
 * A one-frame spawner. On its first LateUpdate it may replace itself with a random powerup prefab
 * allowed by the mPowerupType mask, and it returns itself to the pool either way.
 */
using UnityEngine;

public class RandomPowerupPickup : MonoBehaviour {

    GameObject mGameObject;
    Transform mTransform;
    PowerupType mCurrentPowerupType;

    [BitMask]
    [SerializeField]
    PowerupType mPowerupType = PowerupType.All;
    
    public tk2dTextMesh mText = null;

    void Awake()
    {
        mGameObject = gameObject;
        mTransform = transform;
    }

    void LateUpdate()
    {
        if (PowerupSettings.instance.canSpawn())
        {
            mCurrentPowerupType = PowerupSettings.instance.randomPowerupForType(mPowerupType);
            for (int i = 0; i < 4; ++i)
            {
                // Maps the highest set bit among bits 0 to 3 to a prefab index: a value of 4 gives
                // index 2, while 0 or any value from 16 up spawns nothing.
                if ((int)mCurrentPowerupType >> i == 1)
                {
                    GameObject spawned = ObjectPool.instance.GetObjectForType(
                        PowerupSettings.instance.mPowerupPrefabs[i], mTransform.parent);
                    spawned.transform.localPosition = mTransform.localPosition;
                    break;
                }
            }       
        }
        ObjectPool.instance.PoolObject(mGameObject);          
    }
}
