/*
 * Shows the bike count on screen. Pickups slide the meter in and bounce its icon, and collisions
 * update the number and bounce while bikes remain. A collision that brings the count to zero plays
 * a crash animation and then hides the meter. Both handlers are hooked to GameManager events in
 * Awake, before the object deactivates itself, so they still fire while it is hidden.
 */
using Holoville.HOTween;
using System.Collections;
using UnityEngine;

public class BikeMeter : MonoBehaviour
{
	public Transform mBounceEffectTarget;
	public float mBounceScale = 1.5f;

	public float mEaseDelay = 1f;
	public float mEaseDuration = 1f;
	public float mEaseOffset = 0.2f;

	public EaseType mEaseInType = EaseType.EaseInOutQuad;
	public EaseType mEaseOutType = EaseType.EaseInOutQuad;

	public GameObject mBikeIcon;
	public tk2dSpriteAnimator mAnimator;

	private Transform mTransform;
	private tk2dTextMesh mTextMesh;

	private Tweener mBounceEffect;
	private Vector3 mShowPos;
	private Vector3 mHidePos;

	private void Awake ()
	{
		GameManager.instance.EvtOnBikeCollide += onBikeCollide;
		GameManager.instance.EvtOnBikePickup += onBikePickup;

		mTextMesh = GetComponentInChildren<tk2dTextMesh>();

		// Built once, paused and not auto-killed so Restart can replay it; From makes the scale
		// start at mBounceScale and settle back to the current scale.
		mBounceEffect = HOTween.From(mBounceEffectTarget, 0.5f,
		                             new TweenParms().AutoKill(false).Pause(true)
		                             .Ease(EaseType.EaseOutBounce)
		                             .Prop("localScale", new Vector3(mBounceScale, mBounceScale, 1f)));

		mTransform = transform;
		mShowPos = mTransform.localPosition;
		mHidePos = mShowPos;
		// The hidden spot sits mEaseOffset above the shown spot in local space.
		mHidePos.y += mEaseOffset;


		gameObject.SetActive(false);
		mAnimator.gameObject.SetActive(false);
	}

	private void onBikePickup(int count)
	{
		// Group-separated text, e.g. 1234 becomes "1,234" under a culture that uses commas.
		mTextMesh.text = count.ToString("#,0");
		mBounceEffect.Restart();

		gameObject.SetActive(true);
		mBikeIcon.SetActive(true);
		mTransform.localPosition = mShowPos;

		// From, with the position just set to mShowPos, slides the meter from mHidePos to mShowPos
		// after mEaseDelay.
		HOTween.From(mTransform, mEaseDuration,
		             new TweenParms()
		             .Ease(mEaseInType)
		             .Delay(mEaseDelay)
		             .Prop("localPosition", mHidePos));
	}

	private void onBikeCollide(int count)
	{
		mTextMesh.text = count.ToString("#,0");
		if(count > 0)
		{
			mBounceEffect.Restart();
		}
		else
		{
			onBikeCrash();
		}
	}

	private void onBikeCrash()
	{
		StartCoroutine(onBikeCrashImp());
	}

	private IEnumerator onBikeCrashImp()
	{
		mBikeIcon.SetActive(false);
		mAnimator.gameObject.SetActive(true);
		mAnimator.Play();
		while(mAnimator.IsPlaying(mAnimator.CurrentClip))
		{
			yield return null;
		}
		gameObject.SetActive(false);
		mAnimator.gameObject.SetActive(false);
		mTransform.localPosition = mHidePos;
	}


}
