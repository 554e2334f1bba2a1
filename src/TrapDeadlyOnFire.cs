using UnityEngine;

/// <summary>
/// Like TrapDeadly but the final step spawns an explosion and sets the target on fire; the trap may
/// also be swapped for burnt props.
/// </summary>
public class TrapDeadlyOnFire : BaseTrap 
{
	public GameObject mExplosionPrefab;
	
	private void OnTriggerEnter2D(Collider2D other)
	{
		BehaviorMortal behaviorMortal = other.GetComponent<BehaviorMortal>();
		if(!behaviorMortal) return;
		
		// Handle immortal.
		bool burnable = true;
		// The second check on behaviorMortal always passes after the early return above.
		if(behaviorMortal && behaviorMortal.mImmortalMode)
		{
			burnable = false;
		}
		
		// Handle shield.
		if(burnable)
		{
			// Check for shield.
			BehaviorBuff behaviorBuff = other.GetComponent<BehaviorBuff>();
			if(behaviorBuff)
			{
				PowerupShield shield = behaviorBuff.getActiveBuff<PowerupShield>();
				if(shield != null && !shield.isBuffEnd())
				{
					shield.minusCount();
					burnable = false;
				}
			}
		}
		
		// Check for ride.
		// Make the trap behave as spears.
		if(burnable)
		{
			BehaviorRide behaviorRide = other.GetComponent<BehaviorRide>();
			if(behaviorRide != null)
			{
				// Make the trap behave as spears.
				burnable = false;
				behaviorRide.onCrashed(Destructible.DestroyType.Side);	// deal the damage to ride.
			}
		}
		
		// Handle the burn.
		if(burnable)
		{
			if(mExplosionPrefab != null)
			{
				Transform thisTransform = transform;
				GameObject explosionObject = ObjectPool.instance.GetObjectForType(mExplosionPrefab, thisTransform.parent);
				Transform explosionTransform = explosionObject.transform;
				explosionTransform.localPosition = thisTransform.localPosition;
				// Copy the transform values.
				PrefabHelper.CopyState(explosionTransform, mExplosionPrefab.transform, (uint)CopyFlag.TRANSFORM);
			}

			// Only the hero's lava death is reported to GameManager; others only burn.
			if(trapType == TrapType.Lava)
			{
				Movable m = other.GetComponent<Movable>();
				if(m != null && m == GameManager.instance.mHero)
				{
					GameManager.instance.onDieToLava();
				}
			}

			// Finally, use the burn. (This will take care of the animation)
			behaviorMortal.onFire();
		}
		
		// Destroy the trap and spawn a new trap.
		if(mDestroyedOnTrigger)
		{
			if(mActivatePrefab != null)
			{
				Transform thisTransform = transform;
				GameObject burntPropsObject = ObjectPool.instance.GetObjectForType(mActivatePrefab, thisTransform.parent);
				Transform burntPropsTransform = burntPropsObject.transform;
				burntPropsTransform.localPosition = thisTransform.localPosition;
				// Copy the transform values.
				PrefabHelper.CopyState(burntPropsTransform, mActivatePrefab.transform, (uint)CopyFlag.TRANSFORM);

				// Burnt props fly off with the runner's velocity scaled by 1x to 2x, so they
				// scatter forward.
				Rigidbody2D[] burntPropsRigidBody2Ds = burntPropsObject.GetComponentsInChildren<Rigidbody2D>();
				foreach(Rigidbody2D rigidbody2D in burntPropsRigidBody2Ds)
				{
					// Needs the colliding object to have a Rigidbody2D.
					rigidbody2D.velocity = other.rigidbody2D.velocity * Random.Range(1f, 2f);
				}
			}
			ObjectPool.instance.PoolObject(gameObject);
		}
	}
}
