/*
 * Handles whatever touches a coin. A coin-magnet buff object passes the coin and the buff owner's
 * transform to coinMagnetCollected; a coin-multiplier buff object credits it several times;
 * anything else credits it once. The coin's parent object then goes back to the pool.
 */
using UnityEngine;

public class Coin : MonoBehaviour {
	
	Transform mParentTransform;
	void Awake() {
		mParentTransform = transform.parent;
	}
	
	void OnTriggerEnter2D(Collider2D other){
        if (other.gameObject.name == "CoinMagnetBuffObject")
        {
            var powerupBehavior = other.GetComponentInParent<BehaviorBuff>();
            if (powerupBehavior == null)
                return;
            GameManager.instance.coinMagnetCollected(mParentTransform.position, powerupBehavior.transform);
            
        }
		else if (other.gameObject.name == "CoinMultiplierBuffObject") {
            // One call per multiplier step, with second argument 0.2 * i; a rate of 3 gives 0, 0.2
            // and 0.4.
            for (int i = 0; i < PowerupSettings.instance.mCoinMultiplierData.multiplierRate; ++i) {
                GameManager.instance.coinCollected(mParentTransform.position, 0.2f * i);    
            }
		}
		else 
		{
			GameManager.instance.coinCollected(mParentTransform.position);
			
		}

		ObjectPool.instance.PoolObject(mParentTransform.gameObject);
	}
}
