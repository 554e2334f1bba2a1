/*
 * Wall-climbing behaviour. While the Movable touches a wall, each updateBehavior raises start or
 * end events on entering or leaving the wall. It casts a ray rightward from an offset point to
 * tell a wall (hit) from an edge (no hit), and fires the reach events when that result changes. It
 * also pushes the body up along the wall.
 */
using UnityEngine;

public class BehaviorClimb : BehaviorBase
{
    public enum ClimbState
    {
        None = 0,
        Wall,
        Edge
    }
	public float mMaxSpeed = 3;
	public float mAcceleration = 10;
    public Vector2 mLedgeDetector = new Vector2(0, 1);
    public float mLedgeDetectorDistance = 2;

    public System.Action EvtOnStartClimb;
    public System.Action EvtOnEndClimb;
    public System.Action EvtOnReachLedge;
    public System.Action EvtOnReachWall;

    /// <summary>
    /// None while off the wall; it is reset when the component is disabled.
    /// </summary>
    private ClimbState mClimbState = ClimbState.None;
    
	private Rigidbody2D mRigidBody;

    public ClimbState State
    {
        get
        {
            return mClimbState;
        }
    }

	void Awake()
	{
		mRigidBody = GetComponent<Rigidbody2D>();
	}
    
    void OnDisable()
    {
        mClimbState = ClimbState.None;
    }
	
	public override void updateBehavior( Movable _Target )
	{
		if (!_Target.IsWalled)
		{
			if (mClimbState != ClimbState.None)
            {
                if (EvtOnEndClimb != null)
                    EvtOnEndClimb();
                mClimbState = ClimbState.None;
            }
            return;
		}
        else if (mClimbState == ClimbState.None && EvtOnStartClimb != null)
        {
            EvtOnStartClimb();
            mClimbState = ClimbState.Wall;
        }

        Vector2 _RayStart = (Vector2)_Target._Transform.position + mLedgeDetector;
        RaycastHit2D _LedgeHit = Physics2D.Raycast(_RayStart, Vector2.right, mLedgeDetectorDistance, PlatformManager.DestructibleTerrainMask);
        // A hit on destructible terrain within mLedgeDetectorDistance means wall; open space means
        // ledge.
        ClimbState _CurrentClimbState = (_LedgeHit.collider != null) ? ClimbState.Wall : ClimbState.Edge;
        if (_CurrentClimbState != mClimbState)
        {
            if (_CurrentClimbState == ClimbState.Wall)
            {
                if (EvtOnReachWall != null)
                    EvtOnReachWall();
            }
            else if (_CurrentClimbState == ClimbState.Edge)
            {
                if (EvtOnReachLedge != null)
                    EvtOnReachLedge();
            }
        }
        mClimbState = _CurrentClimbState;

        // wall sliding
        Vector2 _Tangent = Vector3.Cross(_Target.WallNormal, Vector3.forward);
        if (_Tangent.y < 0)
        {
            _Tangent = -_Tangent;
        }

        float _TangentVelocityMag = Vector2.Dot(_Target.Velocity, _Tangent);
        // Downward vertical speed is cancelled, so the body does not slide down.
        if (mRigidBody.velocity.y < 0)
        {
            Vector2 _Velocity = mRigidBody.velocity;
            _Velocity.y = 0;
            mRigidBody.velocity = _Velocity;
        }
        
        // Upward force is added only while speed along the tangent is below mMaxSpeed.
        if (_TangentVelocityMag < mMaxSpeed)
        {
            _Target.mForce += _Tangent * mAcceleration;
        }
	}

    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.green;

        Vector3 _SelfPos = transform.position;
        Vector3 _RayStart = _SelfPos + (Vector3) mLedgeDetector;

        Gizmos.DrawLine(_RayStart, _RayStart + Vector3.right * mLedgeDetectorDistance);
    }
}
