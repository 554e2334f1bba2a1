/*
 * A thorn-burst super driven by the character's own attacks. For mDuration seconds after the
 * banner, each attack event restarts a timer. mThornLaunchTime seconds later, a fan of mThornCount
 * thorn projectiles is launched. onBegin picks a ground or air animation; onUnpause subscribes to
 * the attack event and onSuperEnd unsubscribes, so the hook lasts only for the super.
 */
using UnityEngine;

public class BehaviorSuperKulat : BehaviorSuper {
    public float mThornLaunchTime;
    public float mDuration = 5f;

    public GameObject mThornPrefab;
    public float mThornSpeed = 10f;
    public Vector2 mThornLaunchCenter;
    public float mThornLaunchRadius = 1f;
    public float mThornLaunchRadGaps = 0.2f;
    public float mThornCount = 5f;
	public string mSuperAnimationAir;
    
    // per super
    private BehaviorAttack mAttackBehavior;
    private BehaviorShadowTrail mShadowTrailBehavior;
    private float mSuperTimer;
    private bool mIsSuper;
    private float mAttackTimer;

	protected override void Awake() {
		base.Awake();
        mAttackBehavior = GetComponent<BehaviorAttack>();
        mShadowTrailBehavior = GetComponent<BehaviorShadowTrail>();
        mShadowTrailBehavior.enabled = false;
	}

	protected override void onBegin() {
		if (mMovable.IsRoughlyGrounded || mSuperAnimationAir == string.Empty) {
			mAnimationController.playSuperClip(mSuperAnimation);
		}
		else {
			mAnimationController.playSuperClip(mSuperAnimationAir);
		}
		GameObject sparkEffect = ObjectPool.instance.GetObjectForType(mSparkEffect, mMovable._Transform);
		sparkEffect.transform.localPosition = mSparkEffectPos;
	}

	protected override void onUnpause() {
        mSuperTimer = 0f;
		// Infinity keeps onSuperExecute idle until the first attack event sets the timer to 0.
		mAttackTimer = float.PositiveInfinity;
		mIsSuper = true;
        mAttackBehavior.EvtOnAttack += onAttack;
        mShadowTrailBehavior.enabled = true;
	}
	
	void onSuperExecute(){
        mMortalBehavior.mImmortalMode = true;
		if (mAttackTimer < mThornLaunchTime) {
			mAttackTimer += Time.deltaTime;
			// Fires once per attack: after the spawn, the timer stays at or above the launch time
			// until the next attack resets it.
			if (mAttackTimer >= mThornLaunchTime) {
				spreadThorns();
			}			
		}
	}
	void onAttack(int index) {
		mAttackTimer = 0f;
	}

    void spreadThorns() {
        for (int i = 0; i < mThornCount; ++i)
        {
            var spawned = ObjectPool.instance.GetObjectForType(mThornPrefab, mMovable._Transform.parent);
            var spawnedTrans = spawned.transform;
            // The angle in radians is (i - count/2) * gap, and a negative value rotates below
            // horizontal. Count 5 and gap 0.2 give -0.5, -0.3, -0.1, 0.1 and 0.3.
            Vector2 normal = Vector3.RotateTowards(Vector3.right, Vector3.up, (i - mThornCount / 2f) * mThornLaunchRadGaps, 0);
            normal.Normalize();
            // Each thorn starts on a circle of mThornLaunchRadius around the launch centre, which
            // is offset from the character's local position, and flies outward along the same
            // direction.
            Vector3 pos = mMovable._Transform.localPosition + (Vector3)mThornLaunchCenter + (Vector3)(normal * mThornLaunchRadius);
            spawnedTrans.localPosition = pos;
            spawned.rigidbody2D.velocity = normal * mThornSpeed;

            var projectile = spawned.GetComponent<Projectile>();
            projectile.setProjectileProperties(mMovable, false);
            var sprite = projectile.mSprite.transform;
            if(sprite != null) {
                Vector3 euler = Vector3.zero;
                // Turns the sprite to face its flight direction.
                euler.z = Mathf.Atan2(normal.y, normal.x) * Mathf.Rad2Deg;
                sprite.localRotation = Quaternion.Euler(euler);
            }
        }
    }

    void onSuperEnd() {
        mIsSuper = false;
        mMortalBehavior.mImmortalMode = false;
        mShadowTrailBehavior.enabled = false;
        // Removing a handler that is not subscribed leaves the event unchanged, so the extra call
        // from OnDisable has no effect.
        mAttackBehavior.EvtOnAttack -= onAttack;
    }

    public override void Update()
    {
        base.Update();
        if (mIsSuper)
        {
            mSuperTimer += Time.deltaTime;
            if (mSuperTimer < mDuration)
                onSuperExecute();
            else
                onSuperEnd();
        }
    }
	
	protected override void OnDisable() {
        base.OnDisable();
		onSuperEnd();
	}
}
