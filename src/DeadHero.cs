using UnityEngine;
using System.Collections;
using Holoville.HOTween;
using Social;

public class DeadHero : Movable {
	/// <summary>
	/// The black background.
	/// </summary>
	public GameObject mBlackBackground;
	/// <summary>
	/// The black back ground instance.
	/// </summary>
	private GameObject mBlackBackgroundInstance; 
	public tk2dSpriteAnimator mSpriteAnimator;
	private tk2dSpriteAnimationClip mOriginalClip;
	private tk2dSpriteAnimationClip mReverseClip;
	
	// Animation
	private Transform mCameraTransform;
	private Vector3 mScreenRightMost;
	private Vector3 mScreenLeftMost;
	private Vector3 mScreenMiddle;

	/// <summary>
	/// Off-screen points are kept in camera-local space because the black background is parented to
	/// the camera.
	/// </summary>
	protected override void Awake() {
		base.Awake();
		
		// Calculate the off-screen points
		mCameraTransform = Camera.main.transform;
		mScreenLeftMost = Camera.main.ViewportToWorldPoint(Vector2.zero);
		mScreenRightMost = Camera.main.ViewportToWorldPoint(Vector2.one);
		mScreenLeftMost = mCameraTransform.InverseTransformPoint(mScreenLeftMost);
		mScreenRightMost = mCameraTransform.InverseTransformPoint(mScreenRightMost);
		Vector3 deltaVector = mScreenRightMost - mScreenLeftMost;
		mScreenMiddle.z = mScreenLeftMost.z = mScreenRightMost.z = 0;
		mScreenMiddle.y = mScreenLeftMost.y =  mScreenRightMost.y = 3;
		// Pushes each edge out by 70% of the screen width; a 10-unit-wide view puts the right
		// point 7 units past the right edge.
		mScreenRightMost.x += deltaVector.x * 0.7f;
		mScreenLeftMost.x  -= deltaVector.x * 0.7f;
		// The middle is computed after the widening; since both edges move by the same amount it
		// stays centred on the view.
		mScreenMiddle.x = (mScreenLeftMost.x + mScreenRightMost.x) * 0.5f;
		
		// Create animations
		mOriginalClip = mSpriteAnimator.DefaultClip;
		mReverseClip = mOriginalClip.Reverse();
		// The reversed clip plays the death animation backwards at 9 fps for the revive.
		mReverseClip.fps = 9.0f;
	}
	
	private void OnEnable() {
		// This object takes over as the current ride so the game manager tracks the dead hero
		// rather than the pooled one.
		GameManager.instance.swapRide(this);
		mSpriteAnimator.Play(mOriginalClip);
		StartCoroutine(execute());
	}
	
	/// <summary>
	/// Pooling this object mid-sequence still returns the background to the pool.
	/// </summary>
	private void OnDisable() {
		hideBlackBackground();
	}
	
	
	/// <summary>
	/// Executes the end game sequence.
	/// </summary>
	/// <returns>The execute.</returns>
	private IEnumerator execute() {
		// Send notification
		GameManager.instance.notifyHeroDied();
		
		// Prompt revive if available
		ReviveManager.instance.onHeroDie(onRevive, onGameOver);
		showBlackBackground();
		Transform superTrans = mBlackBackgroundInstance.transform;
		superTrans.localPosition = mScreenRightMost;
		Tweener tweener = HOTween.To(
			superTrans,
			1.5f,
			new TweenParms()
				.Ease(EaseType.EaseOutCubic)
				.Prop("localPosition", mScreenMiddle)
		);
		
		while(!tweener.isComplete) {
			yield return null;
		}
		
		// Wait until black background done
		yield return new WaitForSeconds(1.5f);
		
		// Without a social login the revive path is never offered, so the game ends straight away.
		if(SocialManager.Instance.IsLoggedIn) {
			// Execute game over
			ReviveManager.instance.onDeadAnimationDone();
		} else {
			// Game over because no social login
			onGameOver();
		}
	}
	
	private void showBlackBackground() {
		mBlackBackgroundInstance = ObjectPool.instance.GetObjectForType(mBlackBackground, mCameraTransform);
	}
	
	private void hideBlackBackground() {
		if(mBlackBackgroundInstance != null) {
			ObjectPool.instance.PoolObject(mBlackBackgroundInstance);
			mBlackBackgroundInstance = null;
		}
	}
	
	private void onGameOver() {
		hideBlackBackground();
		ObjectPool.instance.PoolObject(gameObject);
		GameManager.instance.notifyGameOver();
	}
	
	/// <summary>
	/// Executes the revive of this hero.
	/// </summary>
	private void onRevive() {
		StartCoroutine(executeRevive());
	}
	
	/// <summary>
	/// Executes the revive of this hero.
	/// </summary>
	private IEnumerator executeRevive() {
		// Play play back death animation
		mSpriteAnimator.Play(mReverseClip);
		// Waits for the reversed clip to finish before the new hero is spawned.
		while(mSpriteAnimator.IsPlaying(mReverseClip)) {
			yield return null;
		}
		
		// Start Gameplay
		hideBlackBackground();
		GameObject playerGO = ObjectPool.instance.GetObjectForType(GameManager.instance.mFoot, transform.parent);
		playerGO.transform.localPosition = transform.localPosition;
		BehaviorMortal mortal = playerGO.GetComponent<BehaviorMortal>();
		// Brief immortality keeps the revived hero from dying again on whatever killed it.
		mortal.immortalForSeconds(2.0f);
		// Pooling disables this object, but the running coroutine keeps its local references to
		// finish the hand-off.
		ObjectPool.instance.PoolObject(gameObject);
		Movable movable = playerGO.GetComponent<Movable>();
		
		// Change Game Manager Hero reference
		GameManager.instance.mHero = movable;
		GameManager.instance.swapRide(movable);
		GameManager.instance.onHeroRevive();
	}
} // End of class DeadHero
