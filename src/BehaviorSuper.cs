/*
 * Runs a rage-gated special move. execute spends a full rage bar, interrupts the character's
 * current action and starts a coroutine that freezes game time and slides a banner across the
 * camera view. Subclasses hook in at two points: onBegin runs while the world is still frozen, and
 * onUnpause runs once time is restored. The banner instance, Time.timeScale and the mortal
 * component's immortality flag are shared state, and both the coroutine's end and OnDisable put
 * them back.
 */
using UnityEngine;
using System.Collections;

public class BehaviorSuper : MonoBehaviour {
    
    //per editor
    public GameObject mSuperBackground;
    public string mSuperButtonDown;
    public string mSuperButtonUp;
    public string mSuperButtonGlow;
	
    private GameObject mSuperBackgroundInstance;
    private Transform mCameraTransform;
    private Vector3 mScreenRightMost;
    private Vector3 mScreenLeftMost;
    private Vector3 mScreenMiddle;

    protected BehaviorMortal mMortalBehavior;
    protected Movable mMovable;

    protected MovableAnimationController mAnimationController;
    public string mSuperAnimation;

	public GameObject mSparkEffect;
	public Vector2 mSparkEffectPos;

	/// <summary>
	/// Converts the viewport corners to camera-local space, pins all three banner points to y 3 and
	/// z 0, and pushes left and right out by 0.7 screen widths each. For example, a camera-local
	/// span of -5 to 5 (width 10) gives right 12, left -12 and middle 0.
	/// </summary>
	protected virtual void Awake() {
        mCameraTransform = Camera.main.transform;
        mScreenLeftMost = Camera.main.ViewportToWorldPoint(Vector2.zero);
        mScreenRightMost = Camera.main.ViewportToWorldPoint(Vector2.one);
        mScreenLeftMost = mCameraTransform.InverseTransformPoint(mScreenLeftMost);
        mScreenRightMost = mCameraTransform.InverseTransformPoint(mScreenRightMost);
        // The screen width and height in camera space.
        Vector3 screenSize = mScreenRightMost - mScreenLeftMost;
        mScreenMiddle.z = mScreenLeftMost.z = mScreenRightMost.z = 0;
        mScreenMiddle.y = mScreenLeftMost.y = mScreenRightMost.y = 3f;

        mScreenRightMost.x += screenSize.x * 0.7f;
        mScreenLeftMost.x -= screenSize.x * 0.7f;
        mScreenMiddle.x = (mScreenLeftMost.x + mScreenRightMost.x) * 0.5f;
        mMovable = GetComponent<Movable>();
		mMortalBehavior = GetComponent<BehaviorMortal>();

		mAnimationController = GetComponent<MovableAnimationController> ();
	}

	/// <summary>
	/// A live banner instance means executeImpl is still running, so its cleanup is repeated here;
	/// with no banner there is nothing to undo.
	/// </summary>
	protected virtual void OnDisable() {
        if (!mSuperBackgroundInstance)
            return;
        ObjectPool.instance.PoolObject(mSuperBackgroundInstance, true);
        mSuperBackgroundInstance = null;
        // The banner coroutine stops here, so time resumes and immortality ends as at its end.
        Time.timeScale = 1f;
        mMortalBehavior.mImmortalMode = false;
	}

	protected virtual void onBegin() {

	}
	protected virtual void onUnpause() {}

    IEnumerator executeImpl()
    {
		mMortalBehavior.mImmortalMode = true;
		// Gets the camera transform, and is positioned below through localPosition using the
		// camera-local points from Awake.
		mSuperBackgroundInstance = ObjectPool.instance.GetObjectForType(mSuperBackground, mCameraTransform);

        Transform superTrans = mSuperBackgroundInstance.transform;
        superTrans.localPosition = mScreenRightMost;

        // Freezes gameplay; the tweens use TimeScaleIndependentUpdate so the banner still moves
        // while timeScale is 0.
        Time.timeScale = 0;
        var tweener = Holoville.HOTween.HOTween.To(superTrans, 0.3f, 
				new Holoville.HOTween.TweenParms()
				.Ease(Holoville.HOTween.EaseType.EaseOutCubic)
				.UpdateType(Holoville.HOTween.UpdateType.TimeScaleIndependentUpdate)
				.Prop("localPosition", mScreenMiddle));
			
		onBegin();
      
        while(!tweener.isComplete)
        {
            // Follows the pause manager so the banner holds still while the game is paused, which
            // the frozen timeScale alone would not do.
            tweener.timeScale = PauseManager.instance.Paused ? 0 : 1;
            yield return null;
        }

        tweener = Holoville.HOTween.HOTween.To(superTrans, 0.3f, 
			new Holoville.HOTween.TweenParms()
			.Ease(Holoville.HOTween.EaseType.EaseInCubic)
			.UpdateType(Holoville.HOTween.UpdateType.TimeScaleIndependentUpdate)
			.Prop("localPosition", mScreenLeftMost));
		
        while (!tweener.isComplete)
        {
            tweener.timeScale = PauseManager.instance.Paused ? 0 : 1;
            yield return null;
        }
        // Time resumes before onUnpause, so the subclass state started there runs at normal speed.
        Time.timeScale = 1f;

		onUnpause();

        ObjectPool.instance.PoolObject(mSuperBackgroundInstance, true);
        mSuperBackgroundInstance = null;
		// Clears immortality right after onUnpause, which is why subclasses set it again on every
		// tick of their own super.
		mMortalBehavior.mImmortalMode = false;
    }

    public void execute()
    {
        // Needs a full rage bar (1 or more); otherwise the call does nothing.
        if (GameManager.instance.RageLevel < 1f)
            return;
		
        GameManager.instance.resetRage();
        GameManager.instance.executeSuper();
		mMovable.invokeActionInterrupt();

        StartCoroutine(executeImpl());

		if (DaldeTec.GoogleAnalytics.Instance != null) {
			DaldeTec.GoogleAnalytics.Instance.trackEvent(
				"Game Session", "Super executed", string.Empty, -1, true);
		}
    }

    /// <summary>
    /// Empty but virtual, so subclasses that override it can call base.Update.
    /// </summary>
    public virtual void Update() { }

    
}
