/*
 * A dash-and-clone super. After the banner, the character counts up to mSuperDuration in
 * FixedUpdate and repeatedly scans ahead for a bandit or an attackable destructible. It spawns an
 * attacking shadow clone beside the target and dashes kinematically to that clone. The movable
 * type is switched to Bike for the super and set back to the type saved in Awake at the end. The
 * timer never cuts a dash short: the super ends either in onSuperExecute when no dash is active,
 * or at the end of onDashEnd.
 */
using UnityEngine;

public class BehaviorSuperAman : BehaviorSuper {
    private BehaviorShadowTrail mShadowTrailBehavior;
    private BehaviorMove mMoveBehavior;
    private Transform mTransform;
    private Rigidbody2D mRigidbody;

    public float mSuperDuration = 5f;
    public float mDashSpeed = 10f;
    public float mScanDistance = 4f;
    public GameObject mPulseEffectGO;
    public Vector2 mClonePoofOffset = new Vector2(-1.5f, 0f);
    public GameObject mShadowClonePrefab;
    public LayerMask mAttackMask;

    private int mAttackIndex;
    public string[] mAttackClipName;

    // per super
    private bool mIsSuper;
    private Transform mTargetTransform;
    private float mSuperTimer;
    private bool mDashing;
		
	private System.Collections.Generic.List<GameObject> mCheckedObjects = new System.Collections.Generic.List<GameObject>();
	/// <summary>
	/// Saved in Awake so onSuperEnd can undo the Bike type set in onUnpause.
	/// </summary>
	private Movable.Type mType = Movable.Type.Foot;

	protected override void Awake() {
		base.Awake();
        mShadowTrailBehavior = GetComponent<BehaviorShadowTrail>();
        mShadowTrailBehavior.enabled = false;
        mMoveBehavior = GetComponent<BehaviorMove>();
        mTransform = transform;
        mRigidbody = rigidbody2D;
		mType = mMovable.mType;
	}

	protected override void onBegin() {
		GameObject sparkEffect = ObjectPool.instance.GetObjectForType(mSparkEffect, mMovable._Transform);
		sparkEffect.transform.localPosition = mSparkEffectPos;
	}

	protected override void onUnpause() {
        GameManager.instance.mDisableRageRecharge = true;
        mMovable.mType = Movable.Type.Bike;
		mIsSuper = true;
		mSuperTimer = 0f;
        mPulseEffectGO.SetActive(true);
	}

	void FixedUpdate() {
        if(!mIsSuper)
            return;
		onSuperExecute();
	}
    void onSuperExecute()
    {
        // Set every tick because the base coroutine clears immortality just after onUnpause.
        mMortalBehavior.mImmortalMode = true;
        // Inside FixedUpdate, Time.deltaTime returns the fixed step, so the timer advances by the
        // physics step.
        mSuperTimer += Time.deltaTime;

        if (mDashing)
        {
            onDashing();
        }
        else if (mSuperTimer < mSuperDuration)
        {
            scan();
        }
        else
        {
            onSuperEnd();
        }
    }
	void scan() {
		
		if (mDashing) {
            return;
        }
		mCheckedObjects.Clear();
        GameObject closestObject = null;
        float closestX = float.PositiveInfinity;
		Vector2 pos = mTransform.position;
		// The scan box runs from 1 unit behind to mScanDistance ahead, and from 3 below to 5 above
		// the character; with the default 4 that is x -1..4 and y -3..5 relative to its position.
		Vector2 start = new Vector2(-1, -3);
		Vector2 end = new Vector2(mScanDistance, 5);
		Collider2D[] colliders = Physics2D.OverlapAreaAll (pos + start, pos + end, mAttackMask.value);
		foreach (Collider2D c in colliders)
		{
			var obj = c.gameObject;
			// An object with several colliders appears once per collider; the checked list limits
			// it to one test per scan.
			if(obj == gameObject || !obj.activeSelf || mCheckedObjects.Contains(obj))
				continue;
			mCheckedObjects.Add(obj);
            var destructible = obj.GetComponent<Destructible>();
            if (obj.GetComponent<BanditRight>() != null || destructible != null)
            {
                // A destructible is a target only if its mask includes the current movable type,
                // which is Bike during the super.
                if (destructible != null && ( destructible.mAttackDestructMask & mMovable.mType) == 0)
                    continue;
                float x = c.transform.position.x;
                // Keeps the candidate with the smallest world x, not the one at the shortest
                // distance.
                if (x < closestX)
                {
                    closestX = x;
                    closestObject = obj;
                }						
            }			
        }
        if (closestObject && closestObject.activeInHierarchy)
        {
            // The clone sits at the target's local position plus mClonePoofOffset; the default
            // (-1.5, 0) puts it 1.5 units to the left.
            var cloned = createClone((Vector2)closestObject.transform.localPosition);
            mTargetTransform = cloned.transform;
            onDashStart();
        }
        
    }
    ShadowClone createClone(Vector2 position)
    {
        var cloned = ObjectPool.instance.GetObjectForType(mShadowClonePrefab, mTransform.parent);
        var clone = cloned.GetComponent<ShadowClone>();
        Vector2 clonePos = position + mClonePoofOffset;
        clone.transform.localPosition = clonePos;
        clone.setMovable(mMovable);
        // The pre-increment makes the first clone use index 1 (mod length); with three names the
        // order is 1, 2, 0, 1 and so on. The array must hold at least one name, since % by zero
        // throws.
        clone.setAnimationClipName(mAttackClipName[++mAttackIndex % mAttackClipName.Length]);
        clone.attack();

        return clone;
    }

    void onDashStart()
    {
        mDashing = true;
        if (mSuperAnimation != string.Empty)
            mAnimationController.replaceRunClip(mSuperAnimation);
        mShadowTrailBehavior.enabled = true;
        // Kinematic, so MovePosition in onDashing drives the body without gravity or forces acting
        // on it.
        mRigidbody.isKinematic = true;
    }
    void onDashing()
    {
        Vector2 start = mTransform.localPosition;
        Vector2 end = mTargetTransform.localPosition;
        // A clone that has been deactivated ends the dash early.
        if (!mTargetTransform.gameObject.activeInHierarchy)
        {
            Debug.Log("clone die");
            onDashEnd();
            return;
        }
        Vector2 direction = end - start;
        direction.Normalize();
        Vector2 nextPos = start + direction * mDashSpeed * Time.deltaTime;

        // A negative dot product means this step would carry the character past the clone. For
        // example, start x 0, clone x 0.1, speed 10 and step 0.02 give next x 0.2; end minus next
        // is -0.1, so the position snaps to the clone.
        if(Vector2.Dot(end - nextPos, direction) < 0)
        {   // clone past hero
            nextPos = end;
            mTargetTransform = null;
            onDashEnd();
        }
        mRigidbody.MovePosition(nextPos);
    }
    void onDashEnd()
    {
        mDashing = false;
        mAnimationController.resetRunClip();
        mShadowTrailBehavior.enabled = false;
        mRigidbody.isKinematic = false;

        Vector2 velocity = mRigidbody.velocity;
        // Leaves the dash at full run speed and keeps the vertical velocity.
        velocity.x = mMoveBehavior.mMaxSpeed;
        mRigidbody.velocity = velocity;

        // The ray runs from 1 unit above the pivot down 2 units on the terrain layer, so ground up
        // to 1 unit below gets the character snapped 0.1 above it.
        RaycastHit2D hit = Physics2D.Raycast((Vector2)mTransform.position + new Vector2(0, 1),
            -Vector2.up, 2f, 1 << PlatformManager.TerrainLayer);
        if (hit.collider != null)
        {
            mTransform.position = hit.point + new Vector2(0, 0.1f);
        }
        // A super whose timer ran out during a dash ends here.
        if (mSuperTimer >= mSuperDuration)
        { // end of super, cancel all related state
            onSuperEnd();
        }
    }
    void onSuperEnd()
    {
        mIsSuper = false;
		mMovable.mType = mType;
        mMortalBehavior.mImmortalMode = false;
        mShadowTrailBehavior.enabled = false;
        GameManager.instance.mDisableRageRecharge = false;
        mPulseEffectGO.SetActive(false);
    }
	protected override void OnDisable() {
        base.OnDisable();
        // Both run regardless of state, so disabling mid-dash or mid-super restores physics,
        // animation, type and rage recharge.
        onDashEnd();
        onSuperEnd();
		
	}
}
