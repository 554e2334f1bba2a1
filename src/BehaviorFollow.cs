/*
 * Keeps a Movable at a fixed x offset from the gang leader. On the first update it records its
 * offset, then pushes along the floor tangent toward the leader's x plus that offset plus a random
 * jitter. Once at or past that goal, it zeroes its x velocity.
 */
using UnityEngine;

public class BehaviorFollow : BehaviorBase
{
	public Transform mTarget;
	public float mMaxSpeed = 3;
	public float mAcceleration = 10;
	public float mRandomOffsetRange = 0.5f;
	
	private float mOffset;
	private float mRandomOffset;
	private float mCountdown;
	private Rigidbody2D mRigidbody;

	void Awake () 
	{
		mRigidbody = rigidbody2D;
	}

	void OnDisable()
	{
		// Cleared so the offset is measured again when the component is re-enabled.
		mTarget = null;
	}

	public override void updateBehavior( Movable _Target )
	{
		if(mTarget == null)
		{
            if (GameManager.instance.mGangLeader == null)
            {
                return;
            }
            else
            {
                mTarget = GameManager.instance.mGangLeader.transform;
            }

			mOffset = _Target._Transform.localPosition.x - mTarget.localPosition.x;
		}

		mCountdown -= Time.deltaTime;
		if(mCountdown < 0)
		{
			// New jitter in ±mRandomOffsetRange, re-rolled every 1 to 2 seconds.
			mRandomOffset = Random.Range(-mRandomOffsetRange, mRandomOffsetRange);
			mCountdown = Random.Range(1.0f, 2.0f);
		}

		Vector2 _Tangent;
		if (_Target.IsGrounded)
		{
			_Tangent = Vector3.Cross(_Target.FloorNormal, Vector3.forward);
		}
		else
		{
			_Tangent = Vector2.right;
		}
		
		// Walled pushing stops unless the wall normal lies mostly along the tangent (dot of at
		// least 0.7).
		if(_Target.IsWalled && Vector2.Dot(_Target.WallNormal, _Tangent) < 0.7f)
			return;
		
		float _FinalX = mTarget.localPosition.x + mOffset + mRandomOffset;
		if(_FinalX <= _Target._Transform.localPosition.x)
		{
			Vector2 _Velocity = mRigidbody.velocity;
			_Velocity.x = 0;
			
			mRigidbody.velocity = _Velocity;	
			return;
		}
		
		float _TangentVelocityMag = Vector2.Dot(_Target.Velocity, _Tangent);
		
		if (_TangentVelocityMag < mMaxSpeed)
		{
			// The push is scaled by floor friction.
			_Target.mForce += _Tangent * mAcceleration * _Target.FloorFrictionMag;
		}
	}
}
