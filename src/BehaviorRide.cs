/*
 * Counts side crashes of a ridden vehicle. Crashes from above, during immortality or under a live
 * shield are ignored. Each counted crash reports the remaining hits to GameManager. On the crash
 * that reaches mMaxCollisionCount, the ride is reported destroyed, the rider is reset at the eject
 * point, a pooled wreck takes the vehicle's velocity and the vehicle returns to the pool. The
 * count resets on disable, so a reused vehicle starts fresh.
 */
using UnityEngine;

public class BehaviorRide : MonoBehaviour 
{
	private int mCollisionCount;
	public int mMaxCollisionCount = 3;
	
	public Vector2 mEjectPoint;
	
	private Movable mMovable;
	
	public GameObject mDestroyedPrefab;
	
	private BehaviorBuff mBuffBehavior;
	
	private BehaviorMortal mMortalBehavior;
	
	private void Awake()
	{
		mMovable = GetComponent<Movable>();
		mBuffBehavior = GetComponent<BehaviorBuff>();
		mMortalBehavior = GetComponent<BehaviorMortal>();
		mMovable.EvtOnCrashed += onCrashed; 
	}
	
	private void OnDisable()
	{
		mCollisionCount = 0;
	}
	
	public void setBikeCrashCount(int maxBikeCollisionCount)
	{
		mMaxCollisionCount = maxBikeCollisionCount;
	}
	
	public void onCrashed(Destructible.DestroyType destroyType)
	{
		if ( destroyType == Destructible.DestroyType.Above )
		{
			return;
		}
		
		// Requires a BehaviorMortal on the same object.
		if ( mMortalBehavior.mImmortalMode )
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
		
		mCollisionCount ++;
		
		// With a maximum of 3, successive crashes report 2, then 1, then 0.
		GameManager.instance.onBikeCollide(mMaxCollisionCount - mCollisionCount);
		
		if( mCollisionCount == mMaxCollisionCount )
		{
			GameManager.instance.onBikeCrashed();
			
			// The eject point is an offset from the vehicle: mEjectPoint (0, 1) at local position
			// (10, 0) gives (10, 1).
			GameManager.instance.resetRide(mEjectPoint + (Vector2) transform.localPosition);
			
			if( mDestroyedPrefab != null )
			{
				Transform deathTransform = transform;

				GameObject deadObject = ObjectPool.instance.GetObjectForType(mDestroyedPrefab, deathTransform.parent, false);
				
				Transform newTransform = deadObject.transform;
				newTransform.localPosition = deathTransform.localPosition;
				PrefabHelper.CopyState( newTransform, mDestroyedPrefab.transform, (uint)CopyFlag.TRANSFORM);
				
				Rigidbody2D[] rigidBodies = deadObject.GetComponentsInChildren<Rigidbody2D>();
				foreach( Rigidbody2D rigidBody in rigidBodies )
				{
					rigidBody.velocity = mMovable.Velocity;
				}
			}
			
			ObjectPool.instance.PoolObject(gameObject, true);
		}
	}
}
