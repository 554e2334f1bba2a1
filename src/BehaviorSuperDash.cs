/*
 * A timed run-through super. Once the banner finishes, each physics step for mDashDuration seconds
 * forces the horizontal velocity to mDashSpeed. It also calls the attack behaviour for every
 * bandit or matching destructible inside a hit box around the character. onUnpause swaps in the
 * dash run clip, run audio, shadow trail and Bike movable type; onSuperEnd puts them back and
 * restores the type saved in Awake.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(BehaviorAttack))]
[RequireComponent(typeof(BehaviorShadowTrail))]
public class BehaviorSuperDash : BehaviorSuper {

    //per editor
    public float mDashDuration = 5f;
    public float mDashSpeed = 10f;
    public AudioClip mDashAudioClip;

    //per super
    private BehaviorShadowTrail mShadowTrailBehavior;
    private BehaviorAttack mBehaviorAttack;
    private List<GameObject> mAttackedObjects = new List<GameObject>();
    private bool mIsSuper;
    private float mTimer;
	private Movable.Type mType = Movable.Type.Foot;

    //collision
    public LayerMask mAttackMask;
    public Vector2 mHitBoxStart = -Vector2.one;
    public Vector2 mHitBoxEnd = Vector2.one;

    protected override void Awake() {
		base.Awake();
        mBehaviorAttack = GetComponent<BehaviorAttack>();
        mShadowTrailBehavior = GetComponent<BehaviorShadowTrail>();
        mShadowTrailBehavior.enabled = false;
		mType = mMovable.mType;
    }

	protected override void onBegin() {
		GameObject sparkEffect = ObjectPool.instance.GetObjectForType(mSparkEffect, mMovable._Transform);
		sparkEffect.transform.localPosition = mSparkEffectPos;
	}

	protected override void onUnpause() {
        mIsSuper = true;
        mTimer = 0f;
        mShadowTrailBehavior.enabled = true;
        mAnimationController.replaceRunClip(mSuperAnimation);
        var audioController = GetComponent<MovableAudioController>();
        audioController.replaceRunAudioClip(mDashAudioClip);

        var movable = GetComponent<Movable>();
        movable.mType = Movable.Type.Bike;       
        GameManager.instance.mDisableRageRecharge = true;
	}

    void FixedUpdate() {
		if(!mIsSuper)
			return;
		
        // Counted with the fixed step. The duration check comes first, so the step that reaches
        // mDashDuration does no dash work.
        mTimer += Time.fixedDeltaTime;
        if (mTimer >= mDashDuration)
        {
            onSuperEnd();
        }
		else {
            onSuperExecute();
		}
    }

    void onSuperExecute() {
        // Set again each step because the base coroutine clears it after onUnpause.
        mMortalBehavior.mImmortalMode = true;
        Vector2 velocity = rigidbody2D.velocity;
        // Only x is overridden, so jumps and falls keep their vertical speed.
        velocity.x = mDashSpeed;
        rigidbody2D.velocity = velocity;

        // Cleared every step, so the list only stops an object with several colliders from
        // triggering several attacks in one step. The same object can be attacked again on the
        // next step.
        mAttackedObjects.Clear();
        Vector2 pos = transform.position;
        // The box corners are offsets from the position; the defaults give a 2 by 2 box centred on
        // it.
        Collider2D[] colliders = Physics2D.OverlapAreaAll (mHitBoxStart + pos, mHitBoxEnd + pos, mAttackMask.value);

        foreach (Collider2D c in colliders)
        {
            var obj = c.gameObject;
            if(obj == gameObject || !obj.activeSelf || mAttackedObjects.Contains(obj))
                continue;
			mAttackedObjects.Add(obj);
            var destructible = obj.GetComponent<Destructible>();
            if (obj.GetComponent<BanditRight>() != null || destructible != null)
            {
                if (destructible != null && (destructible.mAttackDestructMask & mMovable.mType) == 0)
                    continue;
                // Called once per eligible object, so two targets in the box give two attack calls
                // in one step.
                mBehaviorAttack.attack();
            }
        }
    }

	void onSuperEnd() {
        mIsSuper = false;
        mMortalBehavior.mImmortalMode = false;
        mShadowTrailBehavior.enabled = false;
        GameManager.instance.mDisableRageRecharge = false;
        mAnimationController.resetRunClip();
        var audioController = GetComponent<MovableAudioController>();
        if (audioController != null)
            audioController.resetRunAudioClip();
		mMovable.mType = mType;
	}

	protected override void OnDisable() {
        base.OnDisable();
		// Restores the run clip, audio, type and rage recharge even if the super was cut short.
		onSuperEnd();
	}
	
}
