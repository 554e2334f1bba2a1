/*
 * A slowing zone. A hero or boss that enters gets its speed ratio set to mMaxSpeedCapRatio and its
 * horizontal velocity scaled at once, and leaving restores a ratio of 1. Slowed movers are listed
 * so that OnDisable can restore every one still inside, for example when the trap is pooled.
 */
using UnityEngine;
using System.Collections.Generic;

public class TrapSlow : BaseTrap 
{ 
	public float mMaxSpeedCapRatio = 0.5f;
	public List<BehaviorMove> mBehaviorMoveList = new List<BehaviorMove>();
	
	protected override void Awake()
	{
		collider2D.enabled = true;
		
		mIsActivated = true;
	}
	
	private void OnDisable()
	{
		foreach(BehaviorMove behaviorMove in mBehaviorMoveList)
		{
			behaviorMove.mSpeedRatio = 1f;
		}
		mBehaviorMoveList.Clear();
	}
	
	private void OnTriggerEnter2D(Collider2D other)
	{
		// don't do anything if immortal.
		BehaviorMortal behaviorMortal = other.GetComponent<BehaviorMortal>();
		// Immortal movers pass through without being slowed.
		if(behaviorMortal && behaviorMortal.mImmortalMode)
		{
			return;
		}
	
		// apply control on both hero and boss.
		BehaviorHero behaviorHero = other.GetComponent<BehaviorHero>();
		if(behaviorHero)
		{
			// apply control
			BehaviorMove behaviorMove = behaviorHero.mMoveBehavior;
			behaviorMove.mSpeedRatio = mMaxSpeedCapRatio;
			
			// modify velocity
			Rigidbody2D rigidBody = behaviorMove.rigidbody2D;
			Vector3 rigidBodyVel = rigidBody.velocity;
			// E.g. an x velocity of 8 with the default 0.5 becomes 4; y is kept.
			rigidBodyVel.x = rigidBodyVel.x * mMaxSpeedCapRatio;
			rigidBody.velocity = rigidBodyVel;
			
			// prepare to remove control.
			mBehaviorMoveList.Add(behaviorMove);
		}
		else
		{
			// Checked only when no BehaviorHero is present.
			BehaviorBoss behaviorBoss = other.GetComponent<BehaviorBoss>();
			if(behaviorBoss)
			{
				// apply control
				behaviorBoss.mSpeedRatio = mMaxSpeedCapRatio;
				
				// modify velocity
				Rigidbody2D rigidBody = behaviorBoss.rigidbody2D;
				Vector3 rigidBodyVel = rigidBody.velocity;
				rigidBodyVel.x = rigidBodyVel.x * mMaxSpeedCapRatio;
				rigidBody.velocity = rigidBodyVel;
				
				// prepare to remove control.
				mBehaviorMoveList.Add(behaviorBoss);
			}
		}
	}
	
	private void OnTriggerExit2D(Collider2D other)
	{		
		BehaviorHero behaviorHero = other.GetComponent<BehaviorHero>();
		if(behaviorHero)
		{
			// remove control
			BehaviorMove behaviorMove = behaviorHero.mMoveBehavior;
			behaviorMove.mSpeedRatio = 1f;
			// Removes one matching entry; exit does not check immortality, so the ratio returns to
			// 1 regardless.
			mBehaviorMoveList.Remove(behaviorMove);
		}
		else
		{
			BehaviorBoss behaviorBoss = other.GetComponent<BehaviorBoss>();
			if(behaviorBoss)
			{
				// remove control
				behaviorBoss.mSpeedRatio = 1f;
				mBehaviorMoveList.Remove(behaviorBoss);
			}
		}
	}
}
