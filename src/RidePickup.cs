using UnityEngine;

/// <summary>
/// Picks up a ride when a hero that may change rides touches it, then swaps that hero out for a
/// pooled ride instance.
/// </summary>
public class RidePickup : PlatformObject {

	public GameObject mRidePrefab;
	
	private void OnTriggerEnter2D(Collider2D other) {
		BehaviorHero behaviorHero = other.GetComponent<BehaviorHero>();
		if(behaviorHero == null) {
			// Doesn't collide with hero
			return;
		}
		if(!behaviorHero.mCanChangeRide) {
			// this hero can't ride
			return;
		}
		
		onBikePickup(other);
	}

	private void OnTriggerStay2D(Collider2D other) {
		// Just in case we did not get picked up,
		// because we were two colliding at the same time of the trigger event
		BehaviorHero behaviorHero = other.GetComponent<BehaviorHero>();
		if(behaviorHero == null) {
			// Doesn't collide with hero
			return;
		}
		if(!behaviorHero.mCanChangeRide) {
			// this hero can't ride
			return;
		}
		
		onBikePickup(other);
	}
	
	private void onBikePickup(Collider2D other) {
		// Guards against a second pickup in the same frame once either object has already been
		// pooled by an earlier trigger call.
		if(!gameObject.activeSelf || !other.gameObject.activeSelf) {
			Debug.Log("why do we do this? This really shouldn't happened... ");
			return;
		}
		Transform trans = transform;
		GameObject blackBirdInstance = ObjectPool.instance.GetObjectForType(mRidePrefab, trans.parent);
		// Change position and velocity
		blackBirdInstance.transform.localPosition = trans.localPosition;
		Vector2 velocity = other.rigidbody2D.velocity;
		// Only the horizontal speed carries over, so the ride starts level however the hero was
		// moving vertically.
		velocity.y = 0;
		blackBirdInstance.rigidbody2D.velocity = velocity;
		
		// Change crash count from powerup settings
		BehaviorRide ride = blackBirdInstance.GetComponent<BehaviorRide>();
		ride.setBikeCrashCount(PowerupSettings.instance.mSuperBikeData.crashCount);
		
		// Disable current hero
		ObjectPool.instance.PoolObject(other.gameObject);
		
		// Disable pickup
		ObjectPool.instance.PoolObject(gameObject);
		
		// Change current hero
		GameManager.instance.swapRide(blackBirdInstance.GetComponent<Movable>());
		
		// Notify GameManager
		GameManager.instance.onBikePickup(PowerupSettings.instance.mSuperBikeData.crashCount);	
	}
}
