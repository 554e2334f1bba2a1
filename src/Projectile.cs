/*
 * Each physics step finds colliders in a box around the projectile and resolves at most one hit
 * per object per activation. Destructibles and mortals on the movable or player layers handle the
 * hit with half the rigidbody velocity. Successful hits count toward mMaxTargetHit, may raise rage
 * when the hero fired it, and at the limit pool the projectile or, if deflectable against the
 * hero, deflect it. A hero-owned projectile touching another projectile deflects both.
 */
using UnityEngine;
using System.Collections.Generic;

public class Projectile : MonoBehaviour {
    public tk2dSprite mSprite;
	/// <summary>
	/// Hit box corners as offsets from the projectile's position; the defaults give a 2 by 2 box.
	/// </summary>
	public Vector2 mHitBoxStart = -Vector2.one;
	public Vector2 mHitBoxEnd = Vector2.one;
    /// <summary>
    /// -1 means no limit on successful hits.
    /// </summary>
    public int mMaxTargetHit = -1;
	public LayerMask mAttackMask;
    [HideInInspector]
    public Rigidbody2D mRigidBody;
    [HideInInspector]
    public Transform mTransform;

    Collider2D mCollider;
    private int mCurrentHitCount = 0;
	private List<GameObject> mAttackedObjects = new List<GameObject>();
    public bool mDontDestroyAfterCollide = false;
	public bool mAttackIgnoreMovableType = true;
	public bool mBlockedByNonDestructibleObstacle = true;
    public bool mDeflectable = false;
    public float mDeflectRadian = 0.5f;
	private Movable mMovable = null; // the one spawns this bullet
	private bool mIncreaseRage = true; // whether bullet hit will cause rage

    public System.Action EvtOnBeingDeflect;
	public System.Action EvtOnBulletHitBullet;
    public System.Action EvtOnReturnToPool;
	
	public bool mEffectUponCollide = false;
	public GameObject mEffectPrefab;
	
	public int currentHitCount {
		get {
			return mCurrentHitCount;
		}

		set {
			mCurrentHitCount = value;
		}
	}

    void Awake() {
		mRigidBody = rigidbody2D;
		mTransform = transform;
        mCollider = collider2D;
        mSprite = GetComponentInChildren<tk2dSprite>();
    }

    void OnEnable() {
		// Pooled projectiles are reused, so the hit count and the already-hit list start over on
		// each activation.
		mCurrentHitCount = 0;
		mAttackedObjects.Clear();
        if (mCollider != null)
            collider2D.enabled = true;
    }

    void FixedUpdate() {
        // deflect sets the count to the limit, so a deflected projectile with a limit stops
        // scanning here.
        if (mMaxTargetHit != -1 && mCurrentHitCount >= mMaxTargetHit)
            return;
        
		Vector2 center = mTransform.position;
		// Half the current velocity is what targets receive for the hit.
		Vector2 addVec = mRigidBody.velocity * 0.5f;
		
		Collider2D[] hitObjects = Physics2D.OverlapAreaAll(mHitBoxStart + center, mHitBoxEnd + center, mAttackMask);
		foreach(Collider2D co in hitObjects) {
			// Once returned to the pool it hits nothing more.
			if(!gameObject.activeSelf)
				break;
			if(co.gameObject == gameObject || !co.gameObject.activeSelf || mAttackedObjects.Contains(co.gameObject))
				continue;
			
			// Recorded before the hit is resolved, so a target that refused the hit is not tried
			// again during this activation.
			mAttackedObjects.Add (co.gameObject);
			if(co.gameObject.layer == PlatformManager.DestructibleLayer){
				Destructible d = co.GetComponent<Destructible>();
				// A destructible that does not take the hit blocks the projectile when
				// mBlockedByNonDestructibleObstacle is set.
				if(d.handleDestructibleByProjectile(addVec, mMovable, mAttackIgnoreMovableType)) {
					if (mIncreaseRage && GameManager.instance.mHero == mMovable) {
						GameManager.instance.increaseRage(InGameSettings.instance.mDestructibleRageIncrement);
					}
					mCurrentHitCount++;
					// mDontDestroyAfterCollide keeps the projectile active even after reaching the
					// limit.
					if(mMaxTargetHit != -1 && mCurrentHitCount >= mMaxTargetHit && !mDontDestroyAfterCollide) {
						returnToPool();
					}
				} else if(mBlockedByNonDestructibleObstacle) {
					returnToPool() ;
				}
				if(mEffectUponCollide && mEffectPrefab != null) {
					GameObject eff = ObjectPool.instance.GetObjectForType(mEffectPrefab, transform.parent, false);
					eff.transform.localPosition = mTransform.localPosition;
				}
			} else if (co.gameObject.layer == PlatformManager.MovableLayer || co.gameObject.layer == PlatformManager.PlayerLayer) {
				BehaviorMortal behaviorMortal = co.GetComponent<BehaviorMortal>();
				if (behaviorMortal && behaviorMortal.handleAttackedByProjectile(addVec, mMovable)) {
					if (mIncreaseRage && GameManager.instance.mHero == mMovable) {
						GameManager.instance.increaseRage(InGameSettings.instance.mMortalRageIncrement);
					}
					mCurrentHitCount++;
					if (mMaxTargetHit != -1 && mCurrentHitCount >= mMaxTargetHit) {
						// For example, with mMaxTargetHit 1, a deflectable projectile that hits
						// the hero is turned away by deflect instead of being pooled.
						if (mDeflectable && co.GetComponent<Movable>() == GameManager.instance.mHero) {
							deflect();
						} else if (!mDontDestroyAfterCollide){
							returnToPool() ;
						}
					}
				}
				
				// Bullet hit on bullet
				if (mMovable == GameManager.instance.mHero) {
					// Only a target that also carries a Projectile counts. deflect does nothing on
					// a projectile that is not deflectable.
					Projectile proj = co.GetComponent<Projectile>();
					if (proj != null) {
						if (EvtOnBulletHitBullet != null) { EvtOnBulletHitBullet(); }
						GameManager.instance.deflectBullet();
						
						proj.deflect();
						deflect();
					}
				}
				
				if(mEffectUponCollide && mEffectPrefab != null) {
					GameObject eff = ObjectPool.instance.GetObjectForType(mEffectPrefab, transform.parent, false);
					eff.transform.localPosition = mTransform.localPosition;
				}
				
			}
		}
    }

    public void deflect() {
        if (!mDeflectable)
            return;

        if (EvtOnBeingDeflect != null)
            EvtOnBeingDeflect();

        if (mCollider != null)
            collider2D.enabled = false;

        // Marks the hit budget as spent so FixedUpdate skips further scans when a limit is set.
        mCurrentHitCount = mMaxTargetHit;

        float rad = Random.Range(-mDeflectRadian, mDeflectRadian);

        float magnitude = mRigidBody.velocity.magnitude;

        // Negative angles turn the velocity away from up, so the result spreads up to
        // mDeflectRadian either way. It is then rescaled to the old speed; for example, (10,0)
        // turned by 0.5 points roughly along (0.88,0.48) at speed 10.
        Vector2 v2 = Vector3.RotateTowards(mRigidBody.velocity, Vector3.up, rad, 0);
        v2.Normalize();
        v2 *= magnitude;

        mRigidBody.velocity = v2;

        Vector3 rotation = Vector3.zero;
        rotation.z = Mathf.Atan2(v2.y, v2.x) * Mathf.Rad2Deg;
        // A horizontally flipped sprite is turned a further half turn so it still faces its
        // direction of travel.
        if (mSprite.scale.x == -1) rotation.z += 180f;

        mTransform.localRotation = Quaternion.Euler(rotation);
    }

    public void setProjectileProperties(Movable movable, bool increaseRage = true)
    {
        mMovable = movable;
        mIncreaseRage = increaseRage;
    }

    public void copy(Projectile projectile)
    {
        // Copies position, rotation, velocity, owner, rage setting and hit count, so a fresh
        // pooled projectile continues from the source's state.
        mTransform.localPosition = projectile.mTransform.localPosition;
        mTransform.localRotation = projectile.mTransform.localRotation;
        mRigidBody.velocity = projectile.mRigidBody.velocity;
        mMovable = projectile.mMovable;
        mIncreaseRage = projectile.mIncreaseRage;
        mCurrentHitCount = projectile.mCurrentHitCount;
    }

    private void returnToPool() {
        if (EvtOnReturnToPool != null)
            EvtOnReturnToPool();
        ObjectPool.instance.PoolObject(gameObject, true);
    }
}
