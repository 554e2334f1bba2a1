/*
 * Makes the object jump with a limited number of air jumps. jump sets the vertical velocity and
 * counts jumps since the object was last grounded. It raises EvtOnJump on every jump and
 * EvtOnAirJump on every jump after the first, which spawns a pooled effect. The Space key calls
 * jump with the ground check on.
 */
using UnityEngine;

public class BehaviorJump : MonoBehaviour
{
	private Movable mMovable;
	private Rigidbody2D mRigidBody;

	public System.Action EvtOnJump;
	public System.Action EvtOnAirJump;

	public float mJumpForce = 3;
	public string mJumpButtonDown;
	public string mJumpButtonUp;
	public int mMaxJumpCount = 2;
	private int mJumpCount = 0;

	public GameObject mAirJumpPrefab;
	
	public void jump(bool checkGrounded)
	{
		// Single-jump mode: the jump needs ground only when checkGrounded is set, and the count is
		// reset each time, so any jump that gets past the check is allowed.
		if( mMaxJumpCount == 1 )
		{
			if (checkGrounded && !mMovable.IsRoughlyGrounded) 
			{
				return;
			}

			mJumpCount = 0;
		}
		else
		{
			if ( mMovable.IsRoughlyGrounded )
			{
				mJumpCount = 0; 
			}
			else if (checkGrounded && !mMovable.IsRoughlyGrounded && mJumpCount == 0) 
			{
				mJumpCount = 1;
			}
		}

		if (mJumpCount < mMaxJumpCount) 
		{
			mMovable.invokeActionInterrupt();
			Vector2 velocity = mRigidBody.velocity;
			// Vertical speed is replaced, not added to, so a jump gives the same lift whether the
			// object is rising or falling.
			velocity.y = mJumpForce;
			mRigidBody.velocity = velocity;
			
			if(EvtOnJump != null)
				EvtOnJump();
			
			if (mJumpCount != 0 ) 
			{
				if(EvtOnAirJump != null)
					EvtOnAirJump();
			}
			
			mJumpCount++;
		}
	}
	
	private void Awake()
	{
		mMovable = GetComponent<Movable>();
		mRigidBody = GetComponent<Rigidbody2D>();
		
		EvtOnAirJump += airJumpEffect;
	}
	
	private void Update()
	{
		if( Input.GetKeyDown(KeyCode.Space) )
		{
			jump(true);
		}
	}

	private void airJumpEffect()
	{
		if( mAirJumpPrefab != null )
		{
			GameObject effectObject = ObjectPool.instance.GetObjectForType( mAirJumpPrefab, mMovable._Transform.parent, false);
			effectObject.transform.localPosition = mMovable._Transform.localPosition;
		}
	}
}
