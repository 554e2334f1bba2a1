/*
 * Grants its powerup type to a hero that walks into it, then returns the pickup to the pool. A
 * collider whose own object lacks BehaviorHero or BehaviorBuff leaves it in place.
 */
using UnityEngine;

public class PowerupPickup : MonoBehaviour {

    public PowerupType mPowerupType = PowerupType.CoinMagnet;

    GameObject mGameObject;
    void Awake()
    {
        mGameObject = gameObject;
    }


    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.GetComponent<BehaviorHero>() == null)
            return;
        var component = other.gameObject.GetComponent<BehaviorBuff>();
        if (component == null)
            return;
        component.setActiveBuff(mPowerupType);
        ObjectPool.instance.PoolObject(mGameObject);
    }
}
