/*
 * Enables the rage button's collider only when rage equals exactly 1 and the current ride has a
 * BehaviorSuper component. When that state changes, it recolours the button and toggles a glow. On
 * becoming available, the glow scales up over mExplodeTiming while its colour loops toward black
 * and back without end. After the scale tween finishes, the scale snaps to one and the colour loop
 * slows to pulse pace. Losing availability stops the colour loop.
 */
using UnityEngine;
using Holoville.HOTween;

public class RageButtonHandler : MonoBehaviour {
	public tk2dSprite mUpButton;
	public Color mDisabledColor;
	public tk2dSprite mGlowEffect;
	public float mGlowZoomInScale = 3f;
	public EaseType mGlowEffectEaseType = EaseType.Linear;
	public float mExplodeTiming = 0.5f;
	public float mPulseTiming = 1f;

	private AudioSource mAudioSource;
	private Collider2D mCollider;
	private Transform mGlowEffectTransform;
	private TweenParms mTweenParamsScale;
	private TweenParms mTweenParamsColor;
	private Tweener mGlowTweener;
	private bool mHasSuperAttack;

	void Awake () {
		mAudioSource = audio;
		mCollider = collider2D;
		mGlowEffectTransform = mGlowEffect.transform;

		GameManager.instance.EvtOnRideChanged += onRideChanged;
		GameManager.instance.EvtOnRageChanged += onRageChanged;
		// mHasSuperAttack is still false here, so this first call leaves the collider disabled.
		onRageChanged(GameManager.instance.RageLevel);

		mTweenParamsScale = new TweenParms()
			.Ease(mGlowEffectEaseType)
			.Prop("localScale", new Vector3(mGlowZoomInScale, mGlowZoomInScale, mGlowZoomInScale))
			.OnComplete(onGlowScaleComplete);

		mTweenParamsColor = new TweenParms()
			.Ease(mGlowEffectEaseType)
			.Loops(-1, LoopType.Yoyo)
			.Prop("color", Color.black);
	}
	
	void onRideChanged(Movable movable) {
		mHasSuperAttack = movable != null && movable.GetComponent<BehaviorSuper>() != null;

		onRageChanged(GameManager.instance.RageLevel);
	}

	void onRageChanged(float value) {
		// The collider's enabled flag doubles as the remembered availability state.
		bool lastVisibleState = mCollider.enabled;

		mCollider.enabled = value == 1f && mHasSuperAttack;
		if(lastVisibleState != mCollider.enabled) {
			// If the button was available before this change, it is now unavailable and takes the
			// disabled colour; otherwise it turns white.
			mUpButton.color = (lastVisibleState ? mDisabledColor : Color.white);
			mGlowEffect.gameObject.SetActive(!lastVisibleState);

			if(!lastVisibleState) {
				// Enable -> We are full
				mGlowEffect.color = Color.white;
				mGlowEffectTransform.localScale = Vector3.one;
				
				HOTween.To(mGlowEffectTransform, mExplodeTiming, mTweenParamsScale);
				mGlowTweener = HOTween.To(mGlowEffect, mExplodeTiming, mTweenParamsColor);

				mAudioSource.Play();
			}
			else if(mGlowTweener != null) {
				mGlowTweener.Kill();
			}
		}
	}

	void onGlowScaleComplete() {
		mGlowEffectTransform.localScale = Vector3.one;
		// Slows the colour loop by the ratio of the two timings. For example, 0.5 / 1 gives 0.5,
		// so each half-cycle stretches from 0.5 s to 1 s.
		mGlowTweener.timeScale = mExplodeTiming / mPulseTiming;
	}

	void Update () {
		// Pressing A adds 1 rage through GameManager.
		if(Input.GetKeyDown(KeyCode.A)) {
			GameManager.instance.increaseRage(1f);
		}
	}
}
