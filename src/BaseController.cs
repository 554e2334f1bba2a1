/*
 * Base behaviour for menu screens that a CoreController among the parents switches between. A
 * subclass's OnMenuEnter and OnMenuExit start tweens through the helpers here, and the tween
 * created with endDelegate true calls TweenDidFinish, which enables input after entering or hides
 * the screen and reports to TransitionDidFinishCallback after exiting. mIsEnabled is the shared
 * input gate: it is cleared on enter, on exit and when an ad opens, and set again when a
 * transition ends or an ad closes. When a placement is set, ad settings are read once global
 * settings arrive, and an interstitial is tried after each entry.
 */
using System;
using UnityEngine;
using System.Collections;
using Holoville.HOTween;

public abstract class BaseController : MonoBehaviour 
{
	public delegate void BackButtonDelegate();
	public delegate void ButtonClickedDelegate(MENU_BUTTON menu);
	public delegate void TransitionDidFinishDelegate(BaseController controller);
	
	public string mAnalyticsViewName;
	public BaseController.TransitionDidFinishDelegate TransitionDidFinishCallback = null;
	public BaseController.ButtonClickedDelegate ButtonClickedCallback = null;
	public BaseController.TransitionDidFinishDelegate EnterTweenFinishCallback = null;
	
	public CoreController mCore;
	protected bool mIsEnabled = false;
	protected bool mIsExit = false;
	protected bool mIsFirstTime = true;
	public bool mShowFingerprintHUBBar = false;
		
	public string mPlacementString = string.Empty;
	public int mShowAdsInterval = 3;
	
	/// <summary>
	/// Looks the controller up lazily with GetComponentInParent, which also searches this
	/// GameObject, and caches it. Other members read mCore directly, so they rely on this getter
	/// having run first, as Awake does.
	/// </summary>
	public CoreController coreController
	{
		get
		{
			if(mCore == null)
			{
				mCore = GetComponentInParent<CoreController>();
				if(mCore == null)
					Debug.LogError("Core Controller not found in transform.parent");
			}
			return mCore;
		}
	}
	
	public bool isEnabled
	{
		get{return mIsEnabled;}
		set{mIsEnabled = value;}
	}
	
	protected virtual void Awake()
	{
		LanguageManager.Instance.OnChangeLanguage += onLanguageChanged;
		coreController.EvtOnStartGame += onStartGame;
		StartCoroutine(getGlobalSettingsFromQuery());
	}
	
	/// <summary>
	/// Polls once per frame until global settings arrive, then registers this screen's ad
	/// placement. The key is the GameObject name without "Controller" plus "AdsInterval", e.g.
	/// "ChallengeController" gives "ChallengeAdsInterval"; without that key the inspector value
	/// (default 3) stays. An empty placement or an interval of zero or less registers nothing.
	/// </summary>
	IEnumerator getGlobalSettingsFromQuery()
	{
		while(GlobalSettings.instance.globalSettingsFromQuery == null)
		{
			yield return null;
		}
		
		Hashtable globalSettingsQuery = GlobalSettings.instance.globalSettingsFromQuery;
		
		if(mPlacementString != string.Empty && globalSettingsQuery != null)
		{
			string controllerName = name;
			controllerName = controllerName.Replace("Controller",string.Empty);
			string intervalKey = controllerName + "AdsInterval";
			if(globalSettingsQuery.ContainsKey(intervalKey))
			{
				mShowAdsInterval = System.Convert.ToInt32(globalSettingsQuery[intervalKey]);
			}
			if(mShowAdsInterval > 0)
			{
				AdsManager.instance.addAdsData(new AdsManager.AdsData(mPlacementString,mShowAdsInterval));
				// An ad opened by showAds disables input; closing it turns input back on.
				AdsManager.instance.mAdsDataDictionary[mPlacementString].EvtOnCloseAds+= delegate{
									mIsEnabled = true;
								};
				AdsManager.instance.cacheAds(mPlacementString);
				// Ad display is tied to the end of every enter transition through TweenDidFinish.
				EnterTweenFinishCallback+=showAds;
			}
		}
	}


    protected virtual void onLanguageChanged(LanguageManager languageManager)
    {
    }

	protected virtual void showAds(BaseController controller)
	{
		// With mVPNoInterstitial set, the handler removes itself, so later entries make no further
		// attempt.
		if(AdsManager.instance.mAdsDataDictionary[mPlacementString].mVPNoInterstitial)
		{
			EnterTweenFinishCallback -= showAds;
			return;
		}
		// Input is turned off only when an ad was actually shown.
		if(AdsManager.instance.showAds(mPlacementString, true))
		{
			mIsEnabled = false;
		}
	}

	protected virtual void onStartGame()
	{
		LanguageManager.Instance.OnChangeLanguage -= onLanguageChanged;
	}


	public virtual void ButtonDown(tk2dUIItem item)
	{
		if(!coreController.isCurrentControlEnable())
			return;
		
		buttonDownImp(item);
	}
	
	/// <summary>
	/// Plays the click sound and shrinks each direct child to mButtonPressedScale on x and y;
	/// buttonUpImp sets them back to 1, overwriting any other scale.
	/// </summary>
	public void buttonDownImp(tk2dUIItem item)
	{
		mCore.mAudioController.PlayButtonSFX();
		Transform trans = item.transform;
		for(int i=0; i<trans.childCount; i++)
		{
			trans.GetChild(i).localScale = new Vector3(mCore.mButtonPressedScale, mCore.mButtonPressedScale, 1.0f);
		}
	}
	
	public virtual void ButtonUp(tk2dUIItem item)
	{
		if(!coreController.isCurrentControlEnable())
			return;
		
		buttonUpImp(item);
	}
	
	public void buttonUpImp(tk2dUIItem item)
	{
		Transform trans = item.transform;
		for(int i=0; i<trans.childCount; i++)
		{
			trans.GetChild(i).localScale = new Vector3(1.0f, 1.0f, 1.0f);	
		}
	}
	
	public virtual void SetEnabled(bool enabled)
	{
		mIsEnabled = enabled;
	}
	
	/// <summary>
	/// Returns false without acting while input is disabled; otherwise the exit transition starts
	/// before the core controller goes back.
	/// </summary>
	public virtual bool BackButtonClicked(tk2dUIItem item)
	{
		if(!isEnabled)
		 {
			return false;
		 }
    	 OnMenuExit();
    	 coreController.backToPrevController();
		return true;
	}
	
	public virtual void OnMenuEnter()
	{ 
		if(mShowFingerprintHUBBar)
		{
			Fingerprint.showHubButton(true);
		}
		DaldeTec.GoogleAnalytics.Instance.trackScreenView(mAnalyticsViewName, true);
		// Input stays off until the enter tween finishes and TweenDidFinish turns it on.
		mIsEnabled=false;	
	}
	
	public virtual void OnMenuExit()
	{ 
		if(mShowFingerprintHUBBar)
		{
			Fingerprint.showHubButton(false);
		}
		mCore.mAudioController.PlaySlideSFX();
		mIsEnabled=false;
		// Makes the next TweenDidFinish treat the finished tween as the exit.
		mIsExit=true;	
	}

	protected void showBackButton(bool visible)
	{
		coreController.showBackButton(visible);
	}

	/// <summary>
	/// The back button moves 200 units down to slide in and up to slide out; the talvirio button
	/// moves the opposite way. Each move is relative to the current position, so ins and outs must
	/// be paired.
	/// </summary>
	protected void backButtonSlideIn(bool isEndDelegate = false)
	{
		SlideRelativeTo(coreController.mBackButton.transform, new Vector2(0.0f, -200.0f), mCore.mSlideInDuration, 0.0f, mCore.mEaseType, isEndDelegate);
	}

	protected void backButtonSlideOut(bool isEndDelegate = false)
	{
		SlideRelativeTo(coreController.mBackButton.transform, new Vector2(0.0f, 200.0f), mCore.mSlideOutDuration, 0.0f, mCore.mEaseType, isEndDelegate);
	}

	protected void showTalvirioButton(bool visible)
	{
		coreController.showTalvirioButton(visible);
	}
	
	protected void talvirioButtonSlideIn(bool isEndDelegate = false)
	{
		SlideRelativeTo(coreController.mTalvirioButton.transform, new Vector2(0.0f, 200.0f), mCore.mSlideInDuration, 0.0f, mCore.mEaseType, isEndDelegate);
	}
	
	protected void talvirioButtonSlideOut(bool isEndDelegate = false)
	{
		SlideRelativeTo(coreController.mTalvirioButton.transform, new Vector2(0.0f, -200.0f), mCore.mSlideOutDuration, 0.0f, mCore.mEaseType, isEndDelegate);
	}

	
	/// <summary>
	/// Runs once for each completed tween created with endDelegate true, so two such tweens in one
	/// transition run it twice. After an exit it hides the screen and notifies
	/// TransitionDidFinishCallback; after an enter it enables input and fires
	/// EnterTweenFinishCallback.
	/// </summary>
	protected virtual void TweenDidFinish()
	{
		if(mIsExit)
		{
			mIsExit=false;
			SetVisible(false);
			if(TransitionDidFinishCallback != null)
			{
				TransitionDidFinishCallback(this);	
			}
		}
		else
		{
			mIsEnabled = true;
			if(EnterTweenFinishCallback != null)
			{
				EnterTweenFinishCallback(this);
			}
		}
	}
	
	protected abstract void SetVisible(bool visible);

	//
	// HOTween Tween Util Function
	//
	
	protected void SlideRelativeFrom(Transform item, Vector2 fromOffset, float duration, float delay, EaseType easeType, bool endDelegate = false)
	{
		// HOTween.From starts at the offset position and animates back to the current one; an item
		// at y 0 with offset (0, 600) starts at 600 and ends at 0.
		Vector3 fromPos = item.localPosition;
		fromPos += (Vector3)fromOffset;

		TweenParms parms = new TweenParms();
		parms.Delay(delay);
		parms.Ease(easeType);
		parms.Prop("localPosition", fromPos);
		if(endDelegate)
		{
			parms.OnComplete(TweenDidFinish);
		}
		HOTween.From(item, duration, parms);
	}
	
	protected void SlideRelativeTo(Transform item, Vector2 toOffset, float duration, float delay, EaseType easeType, bool endDelegate = false)
	{
		// The target is the current position plus toOffset, fixed when the call is made.
		Vector3 toPos = item.localPosition;
		toPos += (Vector3)toOffset;
		
		TweenParms parms = new TweenParms();
		parms.Delay(delay);
		parms.Ease(easeType);
		parms.Prop("localPosition", toPos);
		if(endDelegate)
		{
			parms.OnComplete(TweenDidFinish);
		}
		HOTween.To(item, duration, parms);		
	}

	protected void SlideTo(Transform item, Vector2 toOffset, float duration, float delay, EaseType easeType, bool endDelegate = false)
	{
		// Unlike SlideRelativeTo, the offset is the absolute local target, with z 0.
		Vector3 toPos = (Vector3)toOffset;
		
		TweenParms parms = new TweenParms();
		parms.Delay(delay);
		parms.Ease(easeType);
		parms.Prop("localPosition", toPos);
		if(endDelegate)
		{
			parms.OnComplete(TweenDidFinish);
		}
		HOTween.To(item, duration, parms);		
	}
	
	protected void FadeIn(tk2dSprite sprite, float duration, float delay, EaseType easeType, bool endDelegate = false)
	{
		// Alpha is set to 0 at once, then tweened to 1, keeping the sprite's RGB.
		Color fromColor 	= sprite.color;
		fromColor.a 		= 0.0f;
		sprite.color 		= fromColor;
		fromColor.a 		= 1.0f;

		TweenParms parms 	= new TweenParms();
		parms.Delay(delay);
		parms.Ease(easeType);
		parms.Prop("color", fromColor);
		if(endDelegate)
		{
			parms.OnComplete(TweenDidFinish);
		}
		HOTween.To(sprite, duration, parms);
	}
	
	protected void FadeOut(tk2dSprite sprite, float duration, float delay, EaseType easeType, bool endDelegate = false)
	{
		// Only alpha is tweened to 0, starting from whatever the sprite shows now.
		Color fromColor = sprite.color;
		fromColor.a 	= 0.0f;
		
		TweenParms parms = new TweenParms();
		parms.Delay(delay);
		parms.Ease(easeType);
		parms.Prop("color", fromColor);
		if(endDelegate)
		{
			parms.OnComplete(TweenDidFinish);
		}
		HOTween.To(sprite, duration, parms);
	}
}
