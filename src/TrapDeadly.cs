/*
 * Kills mortals that touch it unless immortal mode, an active shield charge or a ride absorbs the
 * hit, then optionally pools itself.
 */
using UnityEngine;

public class TrapDeadly : BaseTrap 
{	
	private void OnTriggerEnter2D(Collider2D other)
	{
		BehaviorMortal behaviorMortal = other.GetComponent<BehaviorMortal>();
		if(!behaviorMortal) return;
		
		// Handle immortal.
		bool damgeApplicable = !behaviorMortal.mImmortalMode;
		if(damgeApplicable)
		{
			// Check for shield.
			BehaviorBuff behaviorBuff = other.GetComponent<BehaviorBuff>();
			if(behaviorBuff)
			{
				PowerupShield shield = behaviorBuff.getActiveBuff<PowerupShield>();
				if(shield != null && !shield.isBuffEnd())
				{
					// Each shielded touch uses up one shield count.
					shield.minusCount();
					damgeApplicable = false;
				}
			}
		}
		
		// Check for ride.
		if(damgeApplicable)
		{
			BehaviorRide behaviorRide = other.GetComponent<BehaviorRide>();
			if(behaviorRide != null)
			{
				// Make the trap behave as spears.
				damgeApplicable = false;
				behaviorRide.onCrashed(Destructible.DestroyType.Side);
			}
		}
		
		// Finally, apply the trap.
		if(damgeApplicable)
		{
			// The hit direction is straight up, with no attacker.
			behaviorMortal.handleAttacked(Vector2.up, null);
		}

		// Pooling happens whatever the outcome, once any mortal has touched the trap.
		if(mDestroyedOnTrigger)
		{
			ObjectPool.instance.PoolObject(gameObject);
		}
	}
}
