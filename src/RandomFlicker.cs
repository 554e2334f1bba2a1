/*
 * Makes an object flicker in scale. Each cycle resets the scale to 0.8, tweens uniformly toward a
 * random size in mScaleRange and back, then starts a new cycle on completion. Enabling starts the
 * chain, and disabling kills the current tween.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class RandomFlicker : MonoBehaviour {
	
	private TweenParms mTweenParmsScale;
	
	private Tweener mScaleTweener;
	
	public Vector2 mScaleRange = new Vector2(0.8f, 1.2f);
	
	public float mDuration = 0.1f;
	
	private Transform mTransform;
	
	void Awake() {
		mTransform = transform;
	}
	
	private void refreshTweener() {
		if (mScaleTweener != null) {
            mScaleTweener.Kill();
        }
		
		// The start size is fixed at 0.8 whatever mScaleRange holds.
		mTransform.localScale = new Vector3(0.8f, 0.8f, 1f);
		float to = Random.Range(mScaleRange.x, mScaleRange.y);
		
		// Two yoyo loops go out and back, then OnComplete rebuilds the tween with a new random
		// target.
		mTweenParmsScale = new TweenParms().Loops(2, LoopType.Yoyo).Prop("localScale", new Vector3(to, to, 1f)).OnComplete(refreshTweener);
		mScaleTweener = HOTween.To(mTransform, mDuration, mTweenParmsScale);
	}
	
	void OnEnable() {
		refreshTweener();
	}
	
	void OnDisable() {
		if (mScaleTweener != null) {
            mScaleTweener.Kill();
            // Cleared so that a later refreshTweener does not try to kill a tween that has already
            // been killed.
            mScaleTweener = null;
        }
	}
}
