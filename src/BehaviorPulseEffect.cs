/*
 * Loops the overlay sprite's color back and forth between mPulseInitialColor and mPulseFinalColor
 * with a HOTween yoyo, restarting it on every enable. The tween parameters capture
 * mPulseFinalColor when they are built, so a later color change takes effect only after refresh or
 * refreshTweenParms. copy takes another effect's settings and restarts the pulse.
 */
using UnityEngine;
using Holoville.HOTween;

public class BehaviorPulseEffect : Overlay
{
	public Color mPulseInitialColor = Color.white;
	public Color mPulseFinalColor = Color.black;
	public float mPulseDuration = 1.0f;

	private TweenParms mTweenParamsColor;
	private Tweener mPulseTweener;

	protected override void Awake()
	{
		base.Awake ();
		
		// Loops(-1) repeats forever; Yoyo runs the color out to the final value and back.
		mTweenParamsColor = new TweenParms()
			.Loops(-1, LoopType.Yoyo)
			.Prop("color", mPulseFinalColor);
	}

	private void OnEnable()
	{
		// The old tweener is killed so that two tweens never drive the same sprite.
		if( mPulseTweener != null )
		{
			mPulseTweener.Kill();
		}

		mOverlaySpite.color = mPulseInitialColor;
		mPulseTweener = HOTween.To( mOverlaySpite, mPulseDuration, mTweenParamsColor );
	}

	public void refreshTweenParms()
	{
		mTweenParamsColor = new TweenParms()
			.Loops(-1, LoopType.Yoyo)
			.Prop("color", mPulseFinalColor);
	}

	public void refresh(bool startTween = true)
	{
		refreshTweenParms();

		if( mPulseTweener != null )
		{
			mPulseTweener.Kill();
		}

		mOverlaySpite.color = mPulseInitialColor;
		
		// With startTween false, the sprite stays at the initial color and no tween runs.
		if( startTween )
			mPulseTweener = HOTween.To( mOverlaySpite, mPulseDuration, mTweenParamsColor );
	}

	public void copy(BehaviorPulseEffect pulseEffectBehavior)
	{
		mPulseInitialColor = pulseEffectBehavior.mPulseInitialColor;
		mPulseFinalColor = pulseEffectBehavior.mPulseFinalColor;
		mPulseDuration = pulseEffectBehavior.mPulseDuration;

		refresh();
	}
}
