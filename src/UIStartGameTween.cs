/*
 * Slides a UI element down from mEaseOffset above its placed position when a ride starts or the
 * hero revives, and back up when the hero dies. Each move waits mEaseDelay and lasts
 * mEaseDuration. Start records the shown position, derives the hidden one and deactivates the
 * object. Ride changes then set it active according to whether a ride exists.
 */
using UnityEngine;
using Holoville.HOTween;

public class UIStartGameTween : MonoBehaviour {
	public float mEaseDelay = 1f;
	public float mEaseDuration = 1f;
	public float mEaseOffset = 0.2f;
	public EaseType mEaseInType = EaseType.EaseInOutQuad;
	public EaseType mEaseOutType = EaseType.EaseInOutQuad;

	private Transform mTransform;
	private Vector3 mShowPos;
	private Vector3 mHidePos;

	void Start() {
		mTransform = transform;

		GameManager.instance.EvtOnRideChanged += onRideChanged;
		GameManager.instance.EvtOnHeroDied += onHeroDied;
		GameManager.instance.EvtOnHeroRevive += onRevive;
		mShowPos = mTransform.localPosition;
		mHidePos = mShowPos;
		// For example, a shown y of 2 with an offset of 0.2 gives a hidden y of 2.2.
		mHidePos.y += mEaseOffset;

		// The event subscriptions are made before deactivating, so ride changes still reach this
		// object while it is inactive.
		gameObject.SetActive(false);
	}

	void onRideChanged(Movable movable) {
		// The slide plays only when the object goes from inactive to having a ride, so switching
		// rides while it is shown does not replay it.
		if(!gameObject.activeInHierarchy && movable != null) {
			mTransform.localPosition = mShowPos;
			
			HOTween.From(
				mTransform, 
				mEaseDuration, 
				new TweenParms()
					.Ease(mEaseInType)
					.Delay(mEaseDelay)
					.Prop("localPosition", mHidePos)
			);
		}

		gameObject.SetActive(movable != null);
	}

	void onRevive() {
		mTransform.localPosition = mShowPos;
		
		HOTween.From(
			mTransform, 
			mEaseDuration, 
			new TweenParms()
			.Ease(mEaseInType)
			.Delay(mEaseDelay)
			.Prop("localPosition", mHidePos)
			);
	}

	void onHeroDied() {		
		HOTween.To(
			mTransform, 
			mEaseDuration, 
			new TweenParms()
			.Ease(mEaseOutType)
			.Delay(mEaseDelay)
			.Prop("localPosition", mHidePos)
		);
	}
}
