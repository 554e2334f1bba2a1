/*
 * Drives an enemy that idles until it sees the hero, then chases and attacks it. The brain
 * coroutine, started on enable, holds horizontal velocity at zero until canSeeHero succeeds. It
 * then turns toward the hero, waits mAlertDuration and checks again. While the hero stays visible,
 * each physics step runs the move behavior toward it, halts when checkTrap finds an active trap
 * ahead, and triggers the attack when the hero is in range. When sight is lost, the enemy stops
 * and goes back to watching.
 */
using UnityEngine;
using System.Collections;

public class BanditRight : PlatformObject
{
	public float mDetectRadius = 0.7f;
	public float mSensorRadius;
	public float mAttackRange;
	public float mAlertDuration;
	
	public GameObject mAlertPrefab;
	private GameObject mAlertObject;

    private Movable mMovable;
	
	private BehaviorMove mMoveBehavior;
	private BehaviorAttack mAttackBehavior;
	
	public enum DefaultFacing
	{
		Left,
		Right,
		Random
	}
	public DefaultFacing mDefaultFacing = DefaultFacing.Random;
	
	public LayerMask mDetectMask;
	
	private Rigidbody2D mRigidbody;
	private Transform mTransform;
	
	private void Awake()
	{
		mRigidbody = rigidbody2D;
		mTransform = transform;
		
        mMovable = this.GetComponent<Movable>();
		mMoveBehavior = GetComponent<BehaviorMove>();
		mAttackBehavior = GetComponent<BehaviorAttack>();
		
		if( mMoveBehavior )
		{
			mMoveBehavior.enabled = false;
		}
	}
	
	private void OnDisable()
	{
		if( mAlertObject )
		{
			mAlertObject.SetActive( false );
		}

		if( mMoveBehavior )
		{
			mMoveBehavior.enabled = false;
		}
	}
	
	private void OnEnable()
	{					
		if( mDefaultFacing == DefaultFacing.Random )
		{
			// Random.Range on ints excludes the upper bound, so this yields 0 or 1 and each facing
			// has an even chance.
			mMoveBehavior.MoveRight = Random.Range( 0, 2 ) == 0;
		} else {
			mMoveBehavior.MoveRight = (mDefaultFacing == DefaultFacing.Right);
		}
		
		StartCoroutine( brain() );
	}
	
	private bool canSeeHero(out Vector2 direction, Color debugColor )
	{
		Movable _hero = GameManager.instance.mHero;
		if( _hero == null )
		{
			direction = Vector2.zero;
			return false;
		}

		Vector2 myPos = mMovable.HeadPos;
        direction = _hero.HeadPos - myPos;
        
		Debug.DrawLine( myPos, myPos + direction.normalized * mSensorRadius, debugColor );
		// Every hit along the ray within mSensorRadius is examined, so the result is true whenever
		// the hero's collider is among the hits, whatever else the ray crosses.
		RaycastHit2D[] _hits = Physics2D.RaycastAll( myPos, direction, mSensorRadius, PlatformManager.PlayerDestructibleTerrainMask);
		foreach( RaycastHit2D _hit in _hits )
		{
			if( _hit.collider && _hit.collider.gameObject == _hero.gameObject )
			{
				return true;
			}
		}
		
		return false;
	}
	
	private bool checkTrap()
	{
		// The probe point sits 0.5 units ahead in the facing direction; the bandit's own collider
		// and inactive objects are skipped below.
		Vector2 _destenation = (Vector2)mTransform.position + new Vector2( mMoveBehavior.MoveRight ? 0.5f : -0.5f, 0 ); 
		Collider2D[] _colliders2D = Physics2D.OverlapCircleAll( _destenation, mDetectRadius, mDetectMask );

		foreach( Collider2D _collider2D in _colliders2D )
		{
			GameObject go = _collider2D.gameObject;
			
			if( go == this.gameObject || !go.activeSelf )
			{
				continue;
			}
			
			BaseTrap _trap = go.GetComponent<BaseTrap>();
			if( _trap != null && _trap.mIsActivated )
			{
				return true;
			}
		}
		
		return false;
	}
	
	private IEnumerator brain()
	{
		while( true )
		{

			Vector2 dir;
			while (!canSeeHero(out dir, Color.white))
			{
				mRigidbody.velocity = new Vector2( 0, mRigidbody.velocity.y );
				yield return new WaitForFixedUpdate();
			}

			if( mMoveBehavior )
			{
				mMoveBehavior.MoveRight = dir.x > 0;
			}
			
			if (!GameManager.instance.GameStarted)
			{
				yield break;
			}
			
			yield return new WaitForSeconds( mAlertDuration );
			
			if( !canSeeHero(out dir, Color.red) )
			{
				continue;
			}
			
			do
			{
				if( mMoveBehavior )
				{
					mMoveBehavior.enabled = true;
					mMoveBehavior.MoveRight = dir.x > 0;
				}
				
				if( checkTrap() )
				{
					mRigidbody.velocity = new Vector2( 0, mRigidbody.velocity.y );
					mMoveBehavior.enabled = false;
				}
				
				// Comparing squared lengths avoids a square root. With mAttackRange 2 the bound is
				// 4, so a hero offset of (-1.5, 1), with squared length 3.25, is attacked. Only a
				// hero to the left (dir.x < 0) triggers it.
				if( mAttackBehavior && dir.x < 0 && dir.sqrMagnitude <= mAttackRange * mAttackRange )
				{
					mAttackBehavior.attack();
				}
				
				yield return new WaitForFixedUpdate();
			}
			while( canSeeHero( out dir, Color.red ) );
			
			mRigidbody.velocity = new Vector2( 0, mRigidbody.velocity.y );
			mMoveBehavior.enabled = false;
		}
	}
}
