/*
 * Drives a Movable sideways as a BehaviorBase. Each updateBehavior adds force along the floor
 * slope, or straight right in the air. The force grows at mJerk per second up to mAcceleration and
 * drops back to zero on disable or on a side crash that no shield absorbs. Force is added only
 * while the speed along that direction is under the scaled cap.
 */
using UnityEngine;
using Holoville.HOTween;

public class BehaviorMove : BehaviorBase
{
	public bool mSpriteFacesLeft;
	
	public float mMaxSpeed = 3.0f;
	public float mAcceleration = 10.0f;
	public float mJerk = 1.0f;
	
	private float mActiveAcceleration = 0.0f;
	
	private tk2dSprite mSprite;
	
	public float mSpeedRatio = 1.0f;
	
	[SerializeField]
	private bool mMoveRight = true;
	public bool MoveRight 
	{
		get
		{
			return mMoveRight;
		}
		set
		{
			// The sprite is flipped when the move direction matches the way the art faces: art
			// drawn facing left and moving right gives FlipX true.
			mSprite.FlipX = (value == mSpriteFacesLeft);
			mMoveRight = value;
		}
	}
	
	public BehaviorBuff mBuffBehavior;
	
	private void Awake()
	{
		mBuffBehavior = GetComponent<BehaviorBuff>();
		GetComponent<Movable>().EvtOnCrashed += onCrashed;
		mSprite = GetComponentInChildren<tk2dSprite>();
	}
	
	private void OnDisable()
	{
		mActiveAcceleration = 0.0f;
	}
	
	public void onCrashed(Destructible.DestroyType destroyType)
	{
		if( destroyType == Destructible.DestroyType.Above )
		{
			return;
		}
		
		if( mBuffBehavior != null ) 
		{
			PowerupShield shield = mBuffBehavior.getActiveBuff<PowerupShield>();
			if( shield != null && !shield.isBuffEnd() )
			{
				return;
			}
		}
		
		mActiveAcceleration = 0.0f;
	}
	
	public override void updateBehavior(Movable target)
	{
		// The acceleration ramps up after each reset: with jerk 1 and a cap of 10, it takes 10
		// seconds to reach full force.
		mActiveAcceleration += mJerk * Time.deltaTime;
		
		if( mActiveAcceleration > mAcceleration )
		{
			mActiveAcceleration = mAcceleration;
		}
		
		// Crossing the floor normal with forward gives the floor tangent pointing right: a flat
		// normal (0, 1, 0) gives (1, 0, 0).
		Vector2 forceDirection = target.IsGrounded ? (Vector2) Vector3.Cross (target.FloorNormal, Vector3.forward) : Vector2.right;
		// Against a wall, force is added only when the move direction points away from the wall:
		// the dot product must be at least 0.7, roughly within 45 degrees of the wall normal.
		if (target.IsWalled && Vector2.Dot(target.WallNormal, mMoveRight ? forceDirection : -forceDirection) < 0.7f) {
			return;
		}

		float speedAlongForce = Vector2.Dot(target.Velocity, forceDirection);
		
		// With mMaxSpeed 3 and mSpeedRatio 1, force stops being added once the speed along the
		// direction reaches 3.
		float maxSpeed = mMaxSpeed * mSpeedRatio;
		if( mMoveRight )
		{
			if( speedAlongForce < maxSpeed  )
			{
				target.mForce += forceDirection * mActiveAcceleration * target.FloorFrictionMag;
			}
		}
		else
		{
			if( speedAlongForce > -maxSpeed )
			{
				target.mForce -= forceDirection * mActiveAcceleration * target.FloorFrictionMag;
			}
		}
	}
}
