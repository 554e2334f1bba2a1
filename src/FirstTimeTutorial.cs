/*
 * Shows a one-time tutorial popup the first time the player sees a trap, picks up each powerup
 * type, picks up a bike, or fills the rage meter. initialize subscribes only to the triggers whose
 * FirstTimeManager keys are still unmarked, or to all of them when mDebug is set. Each handler
 * checks and marks its key, builds the label from localized strings and calls slideInTutorial.
 * That call freezes Time.timeScale, slides the panel in, runs a real-time countdown and only then
 * accepts a click or Escape; onExit slides the panel back and restores the saved time scale.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Holoville.HOTween;

public class FirstTimeTutorial : MonoBehaviour 
{
	private const string SAVE_KEY = "FirstTimeTutorial";
	public GameObject mTutorialGameObject;
	public tk2dTextMesh mTutorialLabel;
	/// <summary>
	/// Start adds this offset to hide the panel, while onEnter and onExit slide by fixed 5-unit
	/// steps, so the panel's positions match only with the default (0, 5).
	/// </summary>
	public Vector2 mHideOffset = new Vector2(0f, 5f);
	public float mSlideDuration = 0.25f;
	public float mSlideDelay = 0f;
	public EaseType mSlideEaseType = EaseType.EaseInOutQuad;
	public GameObject mInstructionTextGO;

	
	public static FirstTimeTutorial instance { get; private set; }
	
	/// <summary>
	/// Set while a popup holds the game frozen, so that a second popup cannot stack on it and
	/// overwrite mUnpausedTimeScale.
	/// </summary>
	private bool mPause = false;
	private float mUnpausedTimeScale = 1.0f;
	
	public tk2dTextMesh mTimerTextMesh;
	
	/// <summary>
	/// True only after the slide-in and the countdown have both finished; Update and onExit use it
	/// to accept dismissal input.
	/// </summary>
	private bool mTutorialMessageSlideIn;
	
	public Transform mSceneCameraTransform;
	
	private GameObject mCollider2DTriggerGO;
	
	/// <summary>
	/// First-time keys that are checked and marked through FirstTimeManager.
	/// </summary>
	private string mKeyTrapSeen = "trapSeen";
	private string mKeyPowerupCoin = "powerupCoin";
	private string mKeyPowerupMagnet = "powerupMagnet";
	private string mKeyPowerupRage = "powerupRage";
	private string mKeyPowerupShield = "powerupShield";
	private string mKeyBikePickup = "bikePickup";
	private string mKeyRageCharged = "rageCharged";
	
	/// <summary>
	/// Localization keys for the text; each popup shows a prefix line and a message line.
	/// </summary>
	private string mTrapSeenPrefix = "FirstTutorialTrapSeenPrefix";
	private string mTrapSeenMessage = "FirstTutorialTrapSeenMessage";
	
	private string mPowerupPickupPrefix = "FirstTutorialPowerupPickupPrefix";
	private string mPowerupPickupMessageCoin = "FirstTutorialPowerupPickupCoin";
	private string mPowerupPickupMessageMagnet = "FirstTutorialPowerupPickupMagnet";
	private string mPowerupPickupMessageRage = "FirstTutorialPowerupPickupRage";
	private string mPowerupPickupMessageShield = "FirstTutorialPowerupPickupShield";
	
	private string mBikePickupPrefix = "FirstTutorialBikePickupPrefix";
	private string mBikePickupMessage = "FirstTutorialBikePickupMessage";
	
	private string mRageChargedPrefix = "FirstTutorialRageChargedPrefix";
	private string mRageChargedMessage = "FirstTutorialRageChargedMessage";
	
	/// <summary>
	/// When set, every trigger fires on every occurrence: keys are never checked or marked, and
	/// subscriptions and the trap trigger are kept.
	/// </summary>
	public bool mDebug;
	
	/// <summary>
	/// Seconds of real time the countdown runs before the popup can be dismissed.
	/// </summary>
	public float mDelayTime = 1.0f;

	void Awake()
	{
		instance = this;
	}
	
	// Use this for initialization
	void Start () 
	{
		// Pushes the panel to its hidden position so that onEnter can slide it down into view.
		mTutorialGameObject.transform.localPosition += new Vector3(mHideOffset.x, mHideOffset.y, 0);
		mTutorialGameObject.SetActive(false);
		mInstructionTextGO.SetActive(false);
		mTimerTextMesh.gameObject.SetActive (false);
		
		initialize();
	}
	
	void Update()
	{
		if(mTutorialMessageSlideIn)
		{
			if(Input.GetMouseButtonDown(0) || Input.GetKeyDown(KeyCode.Escape))
			{
				onExit ();
			}
		}
	}
	
	void initialize()
	{
		if(mDebug || FirstTimeManager.instance.isFirstTime(mKeyTrapSeen))
		{
			// A 2D trigger needs a Rigidbody2D, so one is added and made kinematic; parenting to
			// the camera keeps the 15x12 box over the visible area.
			mCollider2DTriggerGO = new GameObject("Collider2DTrigger", typeof(Collider2DTrigger), typeof(BoxCollider2D), typeof(Rigidbody2D));
			Collider2DTrigger collider2DTrigger = mCollider2DTriggerGO.GetComponent<Collider2DTrigger>();
			
			Transform collider2DTransform = collider2DTrigger.transform;
			collider2DTransform.parent = mSceneCameraTransform;
			collider2DTransform.localPosition = Vector3.zero;
			
			BoxCollider2D boxCollider2D = (BoxCollider2D)collider2DTrigger.collider2D;
			boxCollider2D.size = new Vector2(15, 12);
			boxCollider2D.isTrigger = true;
			collider2DTrigger.rigidbody2D.isKinematic = true;
			
			collider2DTrigger.onTriggerEnter+= delegate(Collider2D collider) 
			{
				// An object with either trap component counts as a trap seen.
				if(collider.GetComponent<BaseTrap>() || collider.GetComponent<TrapTrigger>())
				{
					onTrapSeen(collider.transform.position);
				}
			};
		}
		
		// One subscription serves all four powerup keys; onPowerupPickup checks the key for the
		// type it receives.
		if(mDebug || FirstTimeManager.instance.isFirstTime(mKeyPowerupCoin) ||
			FirstTimeManager.instance.isFirstTime(mKeyPowerupMagnet) ||
			FirstTimeManager.instance.isFirstTime(mKeyPowerupRage) ||
			FirstTimeManager.instance.isFirstTime(mKeyPowerupShield))
		{
			GameManager.instance.EvtOnPowerupPickup+= onPowerupPickup;
		}
		
		if(mDebug || FirstTimeManager.instance.isFirstTime(mKeyBikePickup))
		{
			GameManager.instance.EvtOnBikePickup+= onBikePickup;
		}
		
		if(mDebug || FirstTimeManager.instance.isFirstTime(mKeyRageCharged))
		{
			GameManager.instance.EvtOnRageChanged+= onRageCharged;
		}
	}
	
	public void onTrapSeen(Vector3 position)
	{
		if(!mDebug)
		{
			// The key is marked before the popup is shown, so it counts as seen even if
			// slideInTutorial returns early.
			if(!FirstTimeManager.instance.isFirstTime(mKeyTrapSeen))
			{
				return;
			}
			
			FirstTimeManager.instance.mark(mKeyTrapSeen);
		}
			
		mTutorialLabel.text = LanguageManager.Instance.GetTextValue(mTrapSeenPrefix) + "\n";
		mTutorialLabel.text += LanguageManager.Instance.GetTextValue(mTrapSeenMessage);
		// Sets the character limit to the full combined length so the whole two-line text fits the
		// mesh.
		mTutorialLabel.maxChars = mTutorialLabel.text.Length;

		slideInTutorial();
		
		if(!mDebug)
		{
			// Destroying the trigger object stops any further trap callbacks.
			GameObject.Destroy(mCollider2DTriggerGO);
		}
	}

	private void onPowerupPickup(PowerupType powerupType)
	{
		string message = string.Empty;
		
		// Each case returns early if its own key is already marked, leaving the other powerup
		// types still eligible.
		switch(powerupType)
		{
			case PowerupType.CoinMagnet:
			{
				if(!mDebug)
				{
					if(!FirstTimeManager.instance.isFirstTime(mKeyPowerupMagnet))
					{
						return;
					}
					
					FirstTimeManager.instance.mark(mKeyPowerupMagnet);
				}
				
				message += mPowerupPickupMessageMagnet;
			}
			break;
			
			case PowerupType.CoinMultiplier:
			{
				if(!mDebug)
				{
					if(!FirstTimeManager.instance.isFirstTime(mKeyPowerupCoin))
					{
						return;
					}
					
					FirstTimeManager.instance.mark(mKeyPowerupCoin);
				}
				
				message += mPowerupPickupMessageCoin;
			}
			break;
			
			case PowerupType.RageMeterChargeRateUp:
			{
				if(!mDebug)
				{
					if(!FirstTimeManager.instance.isFirstTime(mKeyPowerupRage))
					{
						return;
					}
				
					FirstTimeManager.instance.mark(mKeyPowerupRage);
				}
				
				message += mPowerupPickupMessageRage;
			}
			break;
			
			case PowerupType.Shield:
			{
				if(!mDebug)
				{
					if(!FirstTimeManager.instance.isFirstTime(mKeyPowerupShield))
					{
						return;
					}
				
					FirstTimeManager.instance.mark(mKeyPowerupShield);
				}
				
				message += mPowerupPickupMessageShield;
			}
			break;
		}
		
		mTutorialLabel.text = LanguageManager.Instance.GetTextValue(mPowerupPickupPrefix) + "\n";
		mTutorialLabel.text += LanguageManager.Instance.GetTextValue(message);
		mTutorialLabel.maxChars = mTutorialLabel.text.Length;
		
		slideInTutorial();
		
		// Unsubscribes only once all four keys are marked; after magnet and coin have been seen,
		// the handler stays attached for rage and shield.
		if(!mDebug && !FirstTimeManager.instance.isFirstTime(mKeyPowerupCoin) && !FirstTimeManager.instance.isFirstTime(mKeyPowerupMagnet) && !FirstTimeManager.instance.isFirstTime(mKeyPowerupRage) && !FirstTimeManager.instance.isFirstTime(mKeyPowerupShield))
		{
			GameManager.instance.EvtOnPowerupPickup-= onPowerupPickup;
		}
	}
	
	private void onBikePickup(int count)
	{
		if(!mDebug)
		{
			if(!FirstTimeManager.instance.isFirstTime(mKeyBikePickup))
			{
				return;
			}
			
			FirstTimeManager.instance.mark(mKeyBikePickup);
		}
		
		mTutorialLabel.text = LanguageManager.Instance.GetTextValue(mBikePickupPrefix) + "\n";
		mTutorialLabel.text += LanguageManager.Instance.GetTextValue(mBikePickupMessage);
		mTutorialLabel.maxChars = mTutorialLabel.text.Length;

		slideInTutorial();
		
		if(!mDebug)
		{
			GameManager.instance.EvtOnBikePickup-= onBikePickup;
		}
	}
	
	private void onRageCharged(float rage)
	{
		// Only a value of 1.0 or more counts as charged; 0.8 returns here and the handler stays
		// subscribed.
		if(rage < 1.0f)
		{
			return;
		}
		
		if(!mDebug)
		{
			if(!FirstTimeManager.instance.isFirstTime(mKeyRageCharged))
			{
				return;
			}
			
			FirstTimeManager.instance.mark(mKeyRageCharged);
		}
		
		mTutorialLabel.text = LanguageManager.Instance.GetTextValue(mRageChargedPrefix) + "\n";
		mTutorialLabel.text += LanguageManager.Instance.GetTextValue(mRageChargedMessage);
		mTutorialLabel.maxChars = mTutorialLabel.text.Length;
		
		slideInTutorial();
		
		if(!mDebug)
		{
			GameManager.instance.EvtOnRageChanged-= onRageCharged;
		}
	}
	
	public void slideInTutorial()
	{
		// While a popup is showing, a new request is dropped, and its caller has already marked
		// the key.
		if(mPause)
		{
			return;
		}
		
		// Saves the current scale first so onExitEndDelegate can restore it rather than assume 1.
		mUnpausedTimeScale = Time.timeScale;
		Time.timeScale = 0.0f;
		mPause = true;

		onEnter ();
	}
	
	private void onEnter()
	{
		mTutorialGameObject.SetActive(true);
		
		Vector2 slideDistance = new Vector2(0, -5f);
		
		// With timeScale at 0 a scaled tween would not advance, so the slide uses
		// time-scale-independent updates.
		HotweenHelper.SlideRelativeTo(mTutorialGameObject.transform, 
										slideDistance, 
										mSlideDuration, 
										mSlideDelay, 
										mSlideEaseType, 
										onEnterEndDelegate, 
										UpdateType.TimeScaleIndependentUpdate);
	}
	
	private void onEnterEndDelegate()
	{
		mTimerTextMesh.gameObject.SetActive (true);
		StartCoroutine (enableDelay());
	}
	
	private IEnumerator enableDelay()
	{
		// Real time is used because the frozen time scale stops scaled time; with mDelayTime 2.5
		// the timer shows 3, then 2, then 1 as the remaining time drops.
		float endTime = Time.realtimeSinceStartup + mDelayTime;
		while(Time.realtimeSinceStartup < endTime)
		{
			mTimerTextMesh.text = Mathf.CeilToInt(endTime - Time.realtimeSinceStartup).ToString();
			yield return null;
		}
		
		mTimerTextMesh.gameObject.SetActive (false);
		setTutorialMessageSlideInToTrue ();
	}
	
	void setTutorialMessageSlideInToTrue()
	{
		mInstructionTextGO.SetActive (true);
		mTutorialMessageSlideIn = true;
	}
	
	private void onExit()
	{
		// Clicks during the slide-in or the countdown, and repeated clicks during the exit slide,
		// are ignored here.
		if(!mTutorialMessageSlideIn)
		{
			return;
		}
		
		// Cleared before the tween starts so that a second click cannot start a second slide.
		mTutorialMessageSlideIn = false;
		
		Vector2 slideDistance = new Vector2(0, 5f);
		
		HotweenHelper.SlideRelativeTo(mTutorialGameObject.transform, 
										slideDistance, 
										mSlideDuration, 
										mSlideDelay, 
										mSlideEaseType, 
										onExitEndDelegate, 
										UpdateType.TimeScaleIndependentUpdate);
	}
	
	private void onExitEndDelegate()
	{
		mTutorialGameObject.SetActive(false);
		mInstructionTextGO.SetActive(false);
		
		// Restores the time scale only when slideInTutorial froze it.
		if(!mPause)
		{
			return;
		}
		
		Time.timeScale = mUnpausedTimeScale;
		mPause = false;
	}
}
