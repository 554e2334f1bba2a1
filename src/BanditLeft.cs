/*
 * Places a ground-hugging bandit that registers with RunMeter and follows the hero's death cycle.
 * When the bandit drifts behind the left kill line, a downward raycast drops it onto the terrain
 * just ahead of that line. A hero death schedules heroDieImp, which turns the bandit's colliders
 * off and, after a further delay, pins its local position every frame. A revive stops the pinning,
 * restores the colliders and snaps the bandit back onto terrain.
 */
using UnityEngine;
using System.Collections;

public class BanditLeft : MonoBehaviour
{
    //Env
    public tk2dSpriteCollectionData mSpriteCollection;
    public string mSpriteName;
    public int mImportance = 0;
    protected Transform mTransform;

    //Trap
    public float mHeroDieImpDelay = 1.0f;
    public float mDisableBanditDelay = 2.0f;

    private Collider2D[] mColliderList;

    private void Awake()
    {
        // Passing true includes colliders on inactive children, so setCollider reaches every
        // collider of the bandit.
        mColliderList = GetComponentsInChildren<Collider2D>( true );
    }

	private void Start()
    {
		mTransform = transform;
		
		//Env
        RunMeter.instance.register(mTransform, mSpriteCollection, mSpriteName, mImportance);
		
		//Trap
		GameManager.instance.EvtOnHeroRevive += onHeroRevive;
		GameManager.instance.EvtOnHeroDied += onHeroDie;
	}

	private void LateUpdate()
	{
		if( !GameManager.instance.GameStarted )
		{
			return;
		}
		
		// This is the world x of the screen's left edge plus sKillDistance. When the bandit falls
		// below it, the raycast starts from viewport y 1.5, above the top of the screen, and 0.5
		// units ahead of that line.
		float _killDistanceX = Camera.main.ViewportToWorldPoint( Vector2.zero ).x + PlatformManager.sKillDistance;
		
		if( mTransform.localPosition.x < _killDistanceX )
		{
			Vector2 _sensorPos = Camera.main.ViewportToWorldPoint( new Vector2( 0.0f, 1.5f ) );
			_sensorPos.x += PlatformManager.sKillDistance + 0.5f;
			RaycastHit2D _hit = Physics2D.Raycast( _sensorPos, -Vector2.up, Mathf.Infinity, PlatformManager.DestructibleTerrainMask  );
			if( _hit.collider != null )
			{ 
				mTransform.position = _hit.point;
			}
		}
	}
	
	private void OnEnable()
	{
		setCollider( true );
	}
	
	private void OnDisable()
	{
		// Both are named by string to match the string-based Invoke and StartCoroutine calls,
		// because Unity's StopCoroutine by name only stops coroutines that were started by name.
		CancelInvoke( "heroDieImp" );
		StopCoroutine( "preventBanditDrop" );
	}
	
	private void OnDestroy()
	{
		GameManager.instance.EvtOnHeroRevive -= onHeroRevive;
		GameManager.instance.EvtOnHeroDied -= onHeroDie;
	}
	
	private void setCollider( bool onOff )
	{
		foreach( Collider2D collider2D in mColliderList )
		{
			collider2D.enabled = onOff;
		}
	}

	private void onHeroRevive()
	{
		StopCoroutine( "preventBanditDrop" );

		setCollider( true );

		Vector2 _sensorPos = Camera.main.ViewportToWorldPoint( new Vector2( 0.0f, 1.5f ) );
		_sensorPos.x += PlatformManager.sKillDistance + 0.5f;
		RaycastHit2D _hit = Physics2D.Raycast( _sensorPos, -Vector2.up, Mathf.Infinity, PlatformManager.DestructibleTerrainMask );
		if( _hit.collider != null )
		{ 
			mTransform.position = _hit.point;
		} else {
			mTransform.position = _sensorPos + new Vector2(-1.0f,0);
		}
	}

	private void onHeroDie()
	{
		Invoke( "heroDieImp", mHeroDieImpDelay );
	}

	private void heroDieImp()
	{
		setCollider( false );
		
		StartCoroutine( "preventBanditDrop" );
	}

	private IEnumerator preventBanditDrop()
	{
		yield return new WaitForSeconds( mDisableBanditDelay );
		
		Vector3 pos = mTransform.localPosition;
		while(true )
		{
			mTransform.localPosition = pos;
			yield return null;
		}
	}
}
