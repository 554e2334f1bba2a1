/*
 * Shows and hides a single shared busy indicator: a half-black overlay plus a spinning icon. Awake
 * builds one reusable sequence that fades the overlay in and fades and scales the icon up, along
 * with an endless spin tween that starts paused. showProgress plays the sequence forward and
 * starts the spin. hideProgress plays it backwards, and onHideComplete runs when it has fully
 * rewound, pausing the spin and deactivating both sprites.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class ProgressHandler : MonoBehaviour {
	public static ProgressHandler instance {
		get;
		private set;
	}
	
	public tk2dSprite mBlackOverlay;
	public tk2dSprite mProgressIcon;
	
	public float mFadeDuration = 1f;
	public float mRotateSpeed = 1f;
	
	private Sequence mSequence;
	
	private Tweener mRotateTweener;
	
	private void Awake() {
		// Only the first instance is kept; any later copy destroys its own GameObject.
		if(instance != null) {
			Destroy(this.gameObject);
			return;
		}
		
		instance = this;
		
		// AutoKill(false) keeps the sequence alive after it finishes, so it can be played forward
		// and backward many times.
		mSequence = new Sequence(new SequenceParms().AutoKill(false)
			.OnRewinded(onHideComplete));
		mSequence.Insert(0, HOTween.To(mBlackOverlay, mFadeDuration, new TweenParms().Ease(EaseType.Linear).Prop("color", new Color(0, 0, 0, 0.5f))));
		
		// From tweens run from the given value to the sprite's current value, so the icon fades in
		// from transparent and grows from almost zero scale.
		mSequence.Insert(0, HOTween.From(mProgressIcon, mFadeDuration, new TweenParms().Ease(EaseType.Linear).Prop("color", new Color(1, 1, 1, 0))));
		
		Transform progTrans = mProgressIcon.transform;
		mSequence.Insert(0, HOTween.From(progTrans, mFadeDuration, new TweenParms().Ease(EaseType.EaseOutBack).Prop("localScale", new Vector3(0.001f, 0.001f, 0.001f))));
		
		// The rotation is relative, adding 360 degrees every mRotateSpeed seconds and restarting
		// forever. It stays paused until showProgress runs.
		mRotateTweener = HOTween.To(progTrans, mRotateSpeed, new TweenParms().AutoKill(false).Ease(EaseType.Linear).Loops(-1, LoopType.Restart)
			.Pause(true)
			.Prop("localRotation", new Vector3(0, 0, 360), true));
		
		gameObject.SetActive(false);
	}
	
	public void showProgress(bool showBlackOverlay = true) {
		mBlackOverlay.gameObject.SetActive(showBlackOverlay);
		mProgressIcon.gameObject.SetActive(true);
		mSequence.PlayForward();
		mRotateTweener.Play();
	}
	
	public void hideProgress() {
		mSequence.PlayBackwards();
	}
	
	private void onHideComplete() {
		mRotateTweener.Pause();
		
		mBlackOverlay.gameObject.SetActive(false);
		mProgressIcon.gameObject.SetActive(false);
	}
}
