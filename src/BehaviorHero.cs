/*
 * Adds hero-only damage rules on top of BehaviorMortal. Awake hooks this object's jump, buff,
 * attack and crash events to GameManager counters and handlers. A live PowerupShield absorbs a
 * side crash or a hit by using up one charge. A hit from any attacker other than mGangLeader is
 * parried: velocities are blended, rage is added and movement is interrupted. Only the gang
 * leader's attack ends buffs and reaches the base death handling.
 */
using UnityEngine;

public class BehaviorHero : BehaviorMortal
{
	private BehaviorAttack mAttackBehavior;

	public bool mCanChangeRide = true;
	public System.Action EvtOnParry;

	public BehaviorMove mMoveBehavior;
	
	private BehaviorBuff mBuffBehavior;

	public float mHandleAttackedByProjectileVelocityRate = 0.4f;

	protected override void Awake()
	{
		base.Awake ();
		mAttackBehavior = GetComponent<BehaviorAttack>();
		if (mAttackBehavior != null) 
			mAttackBehavior.EvtOnDeflectBullet += GameManager.instance.deflectBullet;

		mMoveBehavior = GetComponent<BehaviorMove>();
		mMovable.EvtOnCrashed += onCrashed;
		
		BehaviorJump jumpBehavior = GetComponent<BehaviorJump> ();
		if (jumpBehavior) {
			jumpBehavior.EvtOnJump += GameManager.instance.incrementJumpCounter;
			jumpBehavior.EvtOnAirJump += GameManager.instance.increaseDoubleJumpCounter;
		}

		mBuffBehavior = GetComponent<BehaviorBuff>();
		if (mBuffBehavior) {
			mBuffBehavior.mEvtOnBuffActivate += GameManager.instance.pickupPowerup;
		}
	}

	private void onCrashed(Destructible.DestroyType type)
	{
		// A crash from above is ignored entirely, so it neither uses up a shield charge nor adds
		// rage.
		if ( type == Destructible.DestroyType.Above )
		{
			return;
		}

		if( mBuffBehavior != null ) 
		{
			// A live shield loses one charge and swallows the crash, so no rage is added for it.
			PowerupShield shield = mBuffBehavior.getActiveBuff<PowerupShield>();
			if( shield != null && !shield.isBuffEnd() )
			{
				shield.minusCount();
				return;
			}
		}
		
		GameManager.instance.increaseRage( InGameSettings.instance.mCrashRageIncrement );
	}
	
	/// <summary>
	/// Returns false when the hit was fully ignored (immortal or shielded) and true when it was
	/// parried or fatal. This method hides rather than overrides the base handleAttacked, so calls
	/// made through a BehaviorMortal reference reach the base version; the two overrides below
	/// route hits here.
	/// </summary>
	public bool handleAttacked(Vector2 velocity, Movable attackerMovable)
	{
		if (mImmortalMode) {
			return false;
		}

		if( mBuffBehavior != null )
		{
			PowerupShield shield = mBuffBehavior.getActiveBuff<PowerupShield>();
			if( shield != null && !shield.isBuffEnd() )
			{
				shield.minusCount();
				if(EvtOnParry != null)
					EvtOnParry();
				return false;
			}
		}
		
		if( attackerMovable != GameManager.instance.mGangLeader ) {
		
			Rigidbody2D attackedRigidbody = mMovable._RigidBody;
			Vector2 droneVelocity = mMovable.Velocity;
			float droneMass = attackedRigidbody.mass;
			float enemyMass = attackerMovable._RigidBody.mass;
			// Momentum-weighted average of the horizontal velocities; y is kept. For example, hero
			// mass 1 moving at x 4 and attacker mass 3 hitting with x -4 gives (4 - 12) / 4 = -2.
			droneVelocity.x = (droneMass * droneVelocity.x + enemyMass * velocity.x)/ (droneMass + enemyMass);
			attackedRigidbody.velocity = droneVelocity;
			
			if(EvtOnParry != null)
				EvtOnParry();
				
			GameManager.instance.increaseRage( InGameSettings.instance.mParryRageIncrement);
			// No live shield can exist at this point, because that case returned earlier. So this
			// always resets the move acceleration and the hero ramps up again from zero.
			mMoveBehavior.onCrashed(Destructible.DestroyType.Side);
			mMovable.invokeActionInterrupt();
			return true;
		}
		
		// Buffs are ended before the base handler returns this object to the pool.
		if ( mBuffBehavior != null )
		{
			mBuffBehavior.onGameOver();
		}
		
		base.handleAttacked(velocity, attackerMovable);
		return true;
	}
	
	public override bool handleAttackedByProjectile(Vector2 velocity, Movable attackerMovable)
	{
		// Projectile hits push less than their full speed: with rate 0.4, a velocity of (10, 0)
		// arrives as (4, 0).
		return handleAttacked( velocity * mHandleAttackedByProjectileVelocityRate, attackerMovable );
	}
	
	public override bool handleAttackedByMelee(Movable attackerMovable)
	{
		// Requires a BehaviorAttack on the object; melee hits landing while an attack is in
		// progress are ignored.
		if (mAttackBehavior.isAttacking()) {
			return false;
		}
		
		return handleAttacked(attackerMovable.Velocity, attackerMovable);
	}
}
