/*
 * Steers a pooled Projectile at constant speed toward a target in every physics step. The target
 * is either set through setTarget or, when mScan is on, found by searching outward in growing
 * circles. Without a target, the projectile flies right or toward random points ahead. Turning is
 * limited to mMaxRadianDelta per step. With mRandomness on, the aim is refreshed only at random
 * intervals and unit-length noise is added to it. A pooled trail is attached on enable and handed
 * off when the projectile returns to the pool.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(Projectile))]
public class BehaviorHoming : MonoBehaviour
{
	private Rigidbody2D mRigidBody;
	private Transform mTransform;
	private Vector2 mCurrentDir = new Vector2(1, 1).normalized;
	private Transform mTargetTransform;
	/// <summary>
	/// Objects already examined in the current scan, so the growing circles don't test the same
	/// collider twice; cleared at the start of each scan.
	/// </summary>
	private List<GameObject> mAttackedObjects = new List<GameObject>();

	public GameObject mRageBulletTrailPrefab;
	public Transform mTargetSpriteTransform;

	public LayerMask mAttackMask;
	public bool mScan = false;
	public float mProjectileSpeed = 15.0f;
	public float mScanRadius = 15.0f;
	public float mMaxRadianDelta = 0.2f;

	public bool mRandomness = false;
	public float minNoise = 0.4f;
	public float maxNoise = 0.8f;
	public float randomTimeIntervalMax = 0.2f;
	
	public Movable mMovable;
	
	private float timeRandom = 0.0f;
	public float randomTimeIntervalMin = 0.0f;
	private GameObject mCurrentTrail = null;
	
	private void Awake()
	{
		mRigidBody = rigidbody2D;
		mTransform = transform;

		Projectile projectile = GetComponent<Projectile>();
		if (projectile != null)
		{
			projectile.EvtOnReturnToPool += detachTrail;
		}
	}

	private void OnEnable()
	{
		attachTrail();
	}

	private void OnDisable()
	{
	}

	private void attachTrail()
	{
		// Detaching first means that enabling the projectile again never leaves two trails
		// attached to it.
		detachTrail();

		// The trail is parented under the projectile at its local origin, so it follows the
		// projectile.
		mCurrentTrail = ObjectPool.instance.GetObjectForType(mRageBulletTrailPrefab, mTransform, false);
		mCurrentTrail.transform.localPosition = Vector3.zero;
	}

	private void detachTrail()
	{
		if( mCurrentTrail != null )
		{
			PlatformTrailRenderer platformTrailRenderer = mCurrentTrail.GetComponent<PlatformTrailRenderer>();
			platformTrailRenderer.onDetach();
			// The reference is dropped after the handoff, so a later detach does nothing.
			mCurrentTrail = null;
		}
	}

	public void setTarget(Transform targetTransform)
	{
		mTargetTransform = targetTransform;
	}

	private bool scanForTarget()
	{
		// A search runs only while there is no target. A target that is already set is kept even
		// if inactive; FixedUpdate then clears it and the next step searches again.
		if( mTargetTransform == null )
		{
			mAttackedObjects.Clear();

			Vector2 selfPos = mTransform.position;
			// Radii grow from 1 up to but not including mScanRadius, so nearer objects are found
			// first. With 15 the radii run from 1 to 14; a value of 1 or less searches nothing.
			for( int i = 1; i < mScanRadius; ++i )
			{
				Collider2D[] objs = Physics2D.OverlapCircleAll( selfPos, i, mAttackMask);
				foreach( Collider2D obj in objs )
				{
					GameObject otherObj = obj.gameObject;
					if( otherObj == gameObject || !otherObj.activeSelf || mAttackedObjects.Contains(otherObj) )
						continue;
					
					mAttackedObjects.Add( otherObj );
					
					Destructible destructible = otherObj.GetComponent<Destructible>();
					
					// Only objects carrying a BanditRight or a Destructible can become targets;
					// any others are only recorded as seen.
					if( otherObj.GetComponent<BanditRight>() == null && destructible == null )
					{
						continue;
					}
					
					if( otherObj.activeSelf )
					{
						mTargetTransform = otherObj.transform;
						break;
					}
				}

				if( mTargetTransform != null )
				{
					break;
				}
			}
		}

		return mTargetTransform != null;
	}

	private bool isTargetActive()
	{
		return mTargetTransform != null && mTargetTransform.gameObject.activeSelf;
	}

	private Vector2 getRandomnessDir()
	{
		if( !mRandomness )
		{
			return Vector2.zero;
		}

		// Each component has a magnitude between minNoise and maxNoise and a random sign, since
		// the integer Random.Range(0, 2) returns 0 or 1. Normalizing keeps the noise at unit
		// length.
		float randomX = Random.Range(minNoise, maxNoise) * (Random.Range(0, 2) == 0 ? -1 : 1 );
		float randomY = Random.Range(minNoise, maxNoise) * (Random.Range(0, 2) == 0 ? -1 : 1 );

		return new Vector2( randomX, randomY ).normalized;
	}

	private void FixedUpdate()
	{
		if( mScan && !scanForTarget() )
		{
			// timeRandom is moved forward only in the targeted branch, so once it has passed, a
			// new wander direction is picked in every step here.
			if( Time.time >= timeRandom )
			{
				mCurrentDir = getNoTargetDirection() + getRandomnessDir();
			}

			changeDirectionTo( mCurrentDir );

			return;
		}

		if( !isTargetActive() )
		{
			mTargetTransform = null;

			if( Time.time >= timeRandom )
			{
				mCurrentDir = getNoTargetDirection() + getRandomnessDir();
			}

			changeDirectionTo( mCurrentDir );

			return;
		}

		// Without randomness, the aim is refreshed in every step. With randomness, it is refreshed
		// only after the interval: with a minimum of 0 and a maximum of 0.2, the next refresh
		// comes within 0.2 seconds.
		if( !mRandomness || Time.time >= timeRandom )
		{
			if( mRandomness )
			{
				timeRandom = Time.time + Random.Range( randomTimeIntervalMin, randomTimeIntervalMax );
			}

			// Positions are compared in local space, so the target and the projectile are expected
			// to share a parent.
			Vector3 aimPos = mTargetTransform.localPosition;
			
			Movable targetMovable = mTargetTransform.GetComponent<Movable>();
			// Different Aim Pos Handling, On Rigidbody - Aim Head, etc.
			if( targetMovable != null )
			{
				aimPos = targetMovable.HeadPos; 
			}
			
			Debug.DrawLine( mTransform.localPosition, aimPos );
			
			Vector2 direction = aimPos - mTransform.localPosition;
			Vector2 dirToTarget = direction.normalized;

			// The sum is not normalized; only its direction matters in changeDirectionTo. A target
			// straight right, (1, 0), with noise (0, 1) gives a 45-degree heading.
			mCurrentDir = dirToTarget + getRandomnessDir();
		}

		changeDirectionTo( mCurrentDir  );
	}

	private Vector2 getNoTargetDirection()
	{
		if( !mRandomness )
		{
			return Vector2.right;
		}

		// The aim point lies 5 units ahead at an absolute local y drawn from [-0.5, 6). From y 2,
		// a drawn y of 4.5 gives the direction (5, 2.5) before normalizing.
		Vector2 noTargetDirection = mTransform.localPosition;
		noTargetDirection.x += 5;
		noTargetDirection.y = Random.Range( -0.5f, 6.0f );

		return ( noTargetDirection - (Vector2) mTransform.localPosition ).normalized;
	}
	
	private void changeDirectionTo(Vector2 targetDir)
	{
		// The current heading is rotated at most mMaxRadianDelta radians toward the wanted one; a
		// maximum magnitude change of 0 keeps it a direction. 0.2 rad is about 11.5 degrees per
		// step, and the speed is always reset to mProjectileSpeed.
		Vector2 lastDir = mRigidBody.velocity.normalized;
		Vector2 currentDir = Vector3.RotateTowards(lastDir, targetDir, mMaxRadianDelta, 0 );
		currentDir.Normalize();
		mRigidBody.velocity = currentDir * mProjectileSpeed;

		if( mTargetSpriteTransform != null )
		{
			Vector3 rotation = Vector3.zero;
			// The sprite is rotated so that it faces the new heading, in degrees about z.
			rotation.z = Mathf.Atan2(currentDir.y, currentDir.x) * Mathf.Rad2Deg;
			mTargetSpriteTransform.localRotation = Quaternion.Euler( rotation );
		}
	}
}
