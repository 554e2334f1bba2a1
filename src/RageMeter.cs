/*
 * Fills a clipped progress sprite toward the current rage value and flashes a glow when rage first
 * reaches 1. Each rage event sets the target and enables the component. FixedUpdate then closes
 * 10% of the remaining gap per step and disables itself once the fill matches the target. The glow
 * sequence, a zoom plus a fade to black, is built once, is not auto-killed, and restarts only on
 * the transition into full. Restart empties the meter immediately.
 */
using UnityEngine;
using Holoville.HOTween;

public class RageMeter : MonoBehaviour {
	public GameObject mMaxMeter;
	public tk2dSprite mGlowEffect;
	public Vector3 mGlowZoomInScale = new Vector3(3f, 3f, 1f);
	public EaseType mGlowEffectEaseType = EaseType.Linear;
	public float mExplodeTiming = 0.5f;

	private Transform mGlowEffectTransform;
	private tk2dClippedSprite mProgressMeter;
	/// <summary>
	/// x is the filled fraction of the sprite; y stays at 1 so the full height remains visible.
	/// </summary>
	private Vector2 mClipTopRight = new Vector2(0f, 1f);
	private float mTargetValue;
	private Sequence mGlowZoomSequence;

	void Awake () {
		GameManager.instance.EvtOnRageChanged += onRageChanged;
		GameManager.instance.EvtOnRestart += onRestart;

		mGlowEffectTransform = mGlowEffect.transform;
		mProgressMeter = GetComponentInChildren<tk2dClippedSprite>();
		mProgressMeter.clipTopRight = mClipTopRight;
		mMaxMeter.SetActive(false);

		// The component starts disabled, so FixedUpdate does nothing until the first rage change.
		enabled = false;

		mGlowZoomSequence = new Sequence(new SequenceParms().AutoKill(false).KeepEnabled(mGlowEffect.gameObject));
		mGlowZoomSequence.Insert(0f, HOTween.To(mGlowEffectTransform, mExplodeTiming, new TweenParms()
			.Ease(mGlowEffectEaseType)
			.Prop("localScale", mGlowZoomInScale)));

		mGlowZoomSequence.Insert(0f, HOTween.To(mGlowEffect, mExplodeTiming, new TweenParms()
			.Ease(mGlowEffectEaseType)
			.Prop("color", Color.black)));
	}
	
	void onRageChanged(float value) {
		bool lastVisibleState = mMaxMeter.activeSelf;
		mMaxMeter.SetActive(value == 1f);

		if(!lastVisibleState && mMaxMeter.activeSelf) {
			// Enable
			mGlowZoomSequence.Restart();
		}

		mTargetValue = value;
		enabled = true;
	}

	void onRestart() {
		mClipTopRight.x = 0f;
		mProgressMeter.clipTopRight = mClipTopRight;
		mMaxMeter.SetActive(false);

		mTargetValue = 0f;
		enabled = false;
	}

	void FixedUpdate() {
		// For example, with a target of 1 from 0, the fill runs 0.1, 0.19, 0.271 and so on. It
		// snaps to the target once the gap falls within Mathf.Approximately's tolerance.
		mClipTopRight.x += (mTargetValue - mClipTopRight.x) * 0.1f;
		
		if(Mathf.Approximately(mClipTopRight.x, mTargetValue)) {
			mClipTopRight.x = mTargetValue;
			
			enabled = false;
		}

		mProgressMeter.clipTopRight = mClipTopRight;
	}
}
