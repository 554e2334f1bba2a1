/*
 * A volley super. After the banner, normal attacks are disabled and mShootCount shots are started
 * mShootInterval seconds apart. Each shot plays a ground or air super animation and, after that
 * animation's launch delay, fires mBulletCountPerShoot homing bullets to the right. Launch offsets
 * and delays are copied in Awake from the attack behaviour's range attack data. Update runs two
 * independent stages: onSuperExecute starts shots while raging, and the mIsShooting block fires
 * the pending shot once its delay passes, so the last volley still fires after the super ends.
 */
using UnityEngine;

public class BehaviorSuperQiQi : BehaviorSuper {
    
	public int mShootCount = 5;
	public int mBulletCountPerShoot = 2;
	public float mShootInterval = 0.4f;
	public float mScanDistance = 50f;
	public float mScanRadius = 5f;
	public float mProjectileSpeed = 15f;

    private BehaviorAttack mAttackBehavior;
    private float mProjectileLaunchTimer = float.PositiveInfinity;
    private Vector2 mProjectileLaunchPos;
	private Vector2 mProjectileLaunchPosAir;
    private float mProjectileLaunchTime;
	private float mProjectileLaunchTimeAir;
    public GameObject mBulletPrefab;
    public AudioClip mSuperAudioClip;
    private AudioSource mAudioSource;
	public string mSuperAnimationAir;
    private bool mIsRaging;
    private int mCurrentShootCount;
    private float mShootIntervalTimer;
    private bool mIsShooting;
	private bool mIsAirAttacking;

	protected override void Awake() {
		base.Awake();
        mAttackBehavior = GetComponent<BehaviorAttack>();
        // Without a range attack entry, the ground offset and delay stay zero, so bullets spawn at
        // the character and fire on the next Update.
        if(mAttackBehavior.mRangeAttackDataList.Count > 0) {
		    mProjectileLaunchPos = mAttackBehavior.mRangeAttackDataList[0].mLaunchPosition;
        	mProjectileLaunchTime = mAttackBehavior.mRangeAttackDataList[0].mLaunchTime;
        }
		if(mAttackBehavior.mAirRangeAttackData.mResetDuration != 0) { // not default value
			mProjectileLaunchPosAir = mAttackBehavior.mAirRangeAttackData.mLaunchPosition;
			mProjectileLaunchTimeAir = mAttackBehavior.mAirRangeAttackData.mLaunchTime;
		}

	}

	void Start() {
		mAudioSource = GetComponent<MovableAudioController>().getAudioSource();
	}

	protected override void onBegin() {
		GameObject sparkEffect = ObjectPool.instance.GetObjectForType(mSparkEffect, mMovable._Transform);
		sparkEffect.transform.localPosition = mSparkEffectPos;
	}

	protected override void onUnpause() {
		mIsRaging = true;
		mAttackBehavior.mCanAttack = false;
        // Zero lets the first shot start on the first Update after onUnpause.
        mShootIntervalTimer = 0f;
        mCurrentShootCount = 0;
	}

	public override void Update(){
        base.Update();
        if (mIsRaging)
        {
            onSuperExecute();
        }
		
		if (mIsShooting) {
			mProjectileLaunchTimer += Time.deltaTime;
			// The air delay applies when the shot was started off the ground and an air animation
			// was available.
			if (mProjectileLaunchTimer >= (mIsAirAttacking ? mProjectileLaunchTimeAir : mProjectileLaunchTime)) {
				mIsShooting = false;
				rageShoot ();
			}		
		}
	}

    void onSuperExecute() {
        mMortalBehavior.mImmortalMode = true;
		if (mCurrentShootCount < mShootCount) {
			mShootIntervalTimer -= Time.deltaTime;
			// Example: an interval of 0.4 and five shots start them near 0, 0.4, 0.8, 1.2 and 1.6
			// seconds; the next Update after the fifth ends the super.
			if (mShootIntervalTimer <= 0f) {
				++mCurrentShootCount;
				mShootIntervalTimer = mShootInterval;
				mProjectileLaunchTimer = 0f;
				if (mMovable.IsRoughlyGrounded || mSuperAnimationAir == string.Empty) {
					mIsAirAttacking = false;
					mAnimationController.playSuperClip(mSuperAnimation);
				}
				else {
					mIsAirAttacking = true;
					mAnimationController.playSuperClip(mSuperAnimationAir);
				}
				// Armed after the launch timer reset, so Update measures the delay from this
				// shot's start.
				mIsShooting = true;
			}				
		}
		else {
			onSuperEnd();
		}
	}
	void rageShoot() {
        mAudioSource.PlayOneShot(mSuperAudioClip);
        for (int i = 0; i < mBulletCountPerShoot; ++i)
        {
            GameObject bullet = shootRageBullet();
            // All bullets of a volley spawn at the same offset with the same rightward speed; any
            // later steering comes from the homing component set up in shootRageBullet.
            bullet.rigidbody2D.velocity = Vector2.right * mProjectileSpeed;
        }
    }

	static int comparePositionX(GameObject a, GameObject b) {
		return (int)(a.transform.position.x - b.transform.position.x);
	}

    GameObject shootRageBullet()
    {
        GameObject spawned = ObjectPool.instance.GetObjectForType(mBulletPrefab, transform.parent);
        Transform spawnedTrans = spawned.transform;
		if (!mIsAirAttacking) {
			spawnedTrans.localPosition = mMovable._Transform.localPosition + (Vector3)mProjectileLaunchPos;
		}
		else {
			spawnedTrans.localPosition = mMovable._Transform.localPosition + (Vector3)mProjectileLaunchPosAir;
		}
        spawned.rigidbody2D.velocity = new Vector2(mProjectileSpeed, 0);

        Projectile projectile = spawned.GetComponent<Projectile>();
        // The bullet prefab must carry Projectile and BehaviorHoming, since both are used without
        // null checks.
        projectile.setProjectileProperties(mMovable, false);

		BehaviorHoming homing = spawned.GetComponent<BehaviorHoming>();
		homing.mScanRadius = mScanRadius;
		homing.mProjectileSpeed = mProjectileSpeed;
		homing.mMovable = mMovable;

		return spawned;
    }
	
    void onSuperEnd()
    {
        mIsRaging = false;
        // Restores normal attacks; a pending volley still fires afterwards, because mIsShooting is
        // handled outside the raging check.
        mAttackBehavior.mCanAttack = true;
		mMortalBehavior.mImmortalMode = false;
    }

	protected override void OnDisable() {
        base.OnDisable();
		onSuperEnd();
	}
}
