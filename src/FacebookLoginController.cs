/*
 * Shows a Facebook login panel that slides vertically; after a successful login it hides itself at
 * once and raises EvtOnFacebookLogin. The mIsActive flag keeps entry and exit from running twice
 * in a row, and the static instance points at the most recently awakened copy.
 */
using UnityEngine;
using System.Collections;

public class FacebookLoginController : BaseController {
	
	public static FacebookLoginController instance {get; private set;}
	
	public GameObject mFacebookLoginMenuGO;
	public tk2dBaseSprite mFBButtonImage;
	
	private bool mIsActive = false;
	
	public System.Action EvtOnFacebookLogin;
	
	protected override void Awake()
	{
		instance = this;
		
		base.Awake();
		
		SetVisible(false);
	}
	
	
	protected override void SetVisible(bool visible)
	{
		mFacebookLoginMenuGO.SetActive(visible);
	}
	
	public override void OnMenuEnter()
	{
		if (mIsActive)
			return;
			
		mIsActive = true;
		
		// The sprite name is the base name followed by the current language value.
		mFBButtonImage.SetSprite("login to facebook button_" + LanguageManager.Instance.language);
		
		SetVisible(true);
		
		// Later entries slide 600 down to undo the 600-up slide made by the exit methods; the
		// first entry uses SlideRelativeFrom with a 600 offset instead.
		if(mIsFirstTime == false)
		{
			SlideRelativeTo(mFacebookLoginMenuGO.transform, new Vector2(0.0f, -600.0f),
					mCore.mSlideInDuration, 0.0f, mCore.mEaseType, true);
		}
		else
		{
			SlideRelativeFrom(mFacebookLoginMenuGO.transform, new Vector2(0.0f, 600.0f),
					mCore.mSlideInDuration, 0.0f, mCore.mEaseType, true);
		}
		
		mIsFirstTime = false;
	}
	
	public override void OnMenuExit()
	{
		if (mIsActive == false)
			return;
		
		this.mIsActive = false;
		
		// The panel is deactivated only in the tween's completion callback, so it stays visible
		// while sliding out.
		HotweenHelper.SlideRelativeTo(mFacebookLoginMenuGO.transform, new Vector2(0.0f, 600.0f),
			mCore.mSlideInDuration, 0.0f, mCore.mEaseType, 
			delegate() {
				this.SetVisible(false);
			});
	}
	
	private void facebookLoginMenuExit()
	{
		if (mIsActive == false)
			return;
		
		this.mIsActive = false;
		
		// Same slide as OnMenuExit but with zero duration, used right after a successful login.
		HotweenHelper.SlideRelativeTo(mFacebookLoginMenuGO.transform, new Vector2(0.0f, 600.0f),
			0.0f, 0.0f, mCore.mEaseType,
			delegate() {
				this.SetVisible(false);
			});
	}
	
	//============================================================
	// BaseController implementation.
	//============================================================

	public override void ButtonDown(tk2dUIItem item)
	{
		if(mIsEnabled == false)
			return;
		
		buttonDownImp(item);
		
	}
	
	public override void ButtonUp(tk2dUIItem item)
	{
		if(mIsEnabled == false)
			return;
		
		buttonUpImp(item);
	}
	
	
	//============================================================
	// Callback method.
	//============================================================
	
	/*
	 * Handle facebook login button clicked.
	 */
	public IEnumerator FBLoginButtonClicked(tk2dUIItem item) {
		if(mIsEnabled == false)
			yield break;
		
		// Both this panel and the core's current screen are disabled while the login coroutine
		// runs, so no other button reacts.
		mIsEnabled = false;
		coreController.currentController.isEnabled = false;
		
		ProgressHandler.instance.showProgress(true);
		
		Social.FBWrapper.FBRequestResult result = new Social.FBWrapper.FBRequestResult();
		yield return StartCoroutine(Social.SocialManager.Instance.Login(result));
		
		ProgressHandler.instance.hideProgress();
		
		// Input is restored before the result is checked, so it is back on after both success and
		// failure.
		mIsEnabled = true;
		coreController.currentController.isEnabled = true;
		
		if(result.Success)
		{
			Social.FBWrapper.FBUser user = Social.SocialManager.Instance.FBManager.FBUser;
			
			Debug.Log("Welcome " + user.Name);

			facebookLoginMenuExit();

			if(EvtOnFacebookLogin != null)
			{
				EvtOnFacebookLogin();
			}
		}
		else
		{
			Debug.Log("Login FAILED!");
			yield break;
		}
	}
}
