/*
 * Runs the settings menu. Awake writes the version text and hides the panel. OnMenuEnter syncs the
 * music checkbox and the login and language labels, then slides the title, version and buttons in
 * with a stagger. OnMenuExit reverses this. Each click handler does nothing while mIsEnabled is
 * false.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SettingController : BaseController
{
	public List<tk2dUIItem> mButtonList;

	public tk2dTextMesh mFBButtonLabel;

	public tk2dTextMesh mLangButtonLabel;

	public tk2dUIToggleButton mMusicButton;
	
	public tk2dTextMesh mTitle;
	public tk2dTextMesh mVersion;
	
	public tk2dSprite mMusicToggle;

	public string mFBLoginTextKey = "SettingLogin";
	public string mFBLogoutTextKey = "SettingLogout";

	public string mLangKey = "SettingLang";

	public string mPolicyURL = "https://game-portal.example/static/terms_of_use.html";
	protected override void Awake()
	{
		base.Awake();
		mIsFirstTime = true; 
		mVersion.text = "v" + BundleInfo.Instance.Version;
		SetVisible(false);
	}

	protected override void SetVisible (bool visible)
	{
		mTitle.transform.parent.gameObject.SetActive(visible);
		mVersion.gameObject.SetActive(visible);
		showBackButton(visible);
		showTalvirioButton(visible);
	}
	
	public override void OnMenuEnter ()
	{
		base.OnMenuEnter ();
		
		// Only the sound-off case is pushed to the toggle; with sound on, the toggle keeps its
		// current state.
		if(!GlobalSettings.instance.mSound) {
			mMusicButton.IsOn = false;
			mMusicToggle.SetSprite("Checkbox_unticked");
		}
		
		UpdateFBButtonLabel();
		UpdateLanguageButtonLabel();
		
		SetVisible(true);
		
		// slide in
		if(!mIsFirstTime)
		{
			// Later visits move the panels back by the opposite of OnMenuExit's shift; the first
			// visit slides them in from an offset instead.
			SlideRelativeTo(mVersion.transform, new Vector2(0, 200), mCore.mSlideInDuration, 0, mCore.mEaseType);
			SlideRelativeTo(mTitle.transform, new Vector2(0, -600), mCore.mSlideInDuration, 0, mCore.mEaseType);
		}
		else
		{
			SlideRelativeFrom(mVersion.transform, new Vector2(0, -200), mCore.mSlideInDuration, 0, mCore.mEaseType);
			SlideRelativeFrom(mTitle.transform, new Vector2(0, 600), mCore.mSlideInDuration, 0, mCore.mEaseType);
		}
		backButtonSlideIn(false);
		SlideInButtons();
		
		talvirioButtonSlideIn(false);
		mIsFirstTime = false;
	}
	
	public override void OnMenuExit ()
	{
		base.OnMenuExit ();
		
		SlideOutButtons();
		SlideRelativeTo(mVersion.transform, new Vector2(0, -200), mCore.mSlideOutDuration, 0, mCore.mEaseType);
		SlideRelativeTo(mTitle.transform, new Vector2(0, 600), mCore.mSlideOutDuration, 0, mCore.mEaseType);
		backButtonSlideOut(false);
		talvirioButtonSlideOut(false);
	}
	
	/// <summary>
	/// The label shows the action the button will take next: logout while logged in, login
	/// otherwise.
	/// </summary>
	private void UpdateFBButtonLabel()
	{
		if(Social.SocialManager.Instance.IsLoggedIn)
		{
			mFBButtonLabel.text = LanguageManager.Instance.GetTextValue(mFBLogoutTextKey);
		}
		else
		{
			mFBButtonLabel.text = LanguageManager.Instance.GetTextValue(mFBLoginTextKey);
		}
	}
		
	
	private void SlideInButtons()
	{
		for(int i=0;i<mButtonList.Count;i++)
		{
			// Buttons start one delay step apart, and only the last one started gets true for the
			// trailing argument.
			bool isLast = (i == mButtonList.Count-1);
			if(!mIsFirstTime)
				SlideRelativeTo(mButtonList[i].transform, new Vector2(0, 500), mCore.mSlideInDuration, i * mCore.mDelayInBetweenButton, mCore.mEaseType, isLast);
			else
				SlideRelativeFrom(mButtonList[i].transform, new Vector2(0, -500), mCore.mSlideInDuration, i * mCore.mDelayInBetweenButton, mCore.mEaseType, isLast);
		}
	}
	
	private void SlideOutButtons()
	{
		for(int i=0;i<mButtonList.Count;i++)
		{
			// Slide-out runs from the last button to the first, e.g. with 3 buttons and a delay of
			// 0.1, button 2 starts at 0, button 1 at 0.1 and button 0 at 0.2; only the first one
			// started gets true.
			bool isLast = (i == 0);
			SlideRelativeTo(mButtonList[mButtonList.Count-i-1].transform, new Vector2(0, -500), mCore.mSlideOutDuration, i * mCore.mDelayInBetweenButton, mCore.mEaseType, isLast);
		}
	}
	
	
	public IEnumerator LogoutFBClicked(tk2dUIItem item)
	{
		if(!mIsEnabled) yield break;
		
		// Logout is checked every frame until IsLoggedIn turns false, and only then does the label
		// change; this path leaves mIsEnabled set.
		if(Social.SocialManager.Instance.IsLoggedIn)
		{
			Social.SocialManager.Instance.Logout();
			ProgressHandler.instance.showProgress(true);
			
			while(Social.SocialManager.Instance.IsLoggedIn)
			{
				yield return null;
			}
			ProgressHandler.instance.hideProgress();
			UpdateFBButtonLabel();
		}
		else
		{
			// Input is blocked for the whole login, as in ScoreController.FBLoginButtonClicked.
			mIsEnabled = false;
			
			ProgressHandler.instance.showProgress(true);
			Social.FBWrapper.FBRequestResult result = new Social.FBWrapper.FBRequestResult();
			yield return StartCoroutine(Social.SocialManager.Instance.Login(result));
			ProgressHandler.instance.hideProgress();
			
			mIsEnabled = true;
			
			if (result.Success)
			{			
				Social.FBWrapper.FBUser user = Social.SocialManager.Instance.FBManager.FBUser;
				Debug.Log("Welcome " + user.Name);			
			}
			else
			{
				Debug.Log("Login FAILED!");
				// A failed login leaves the label unchanged.
				yield break;
			}
			
			UpdateFBButtonLabel();
		}
	}
	
	
	public void PolicyButtonClicked(tk2dUIItem item)
	{
		if(!mIsEnabled) return;
		
		Application.OpenURL(mPolicyURL);
	}
	
	public void LanguageButtonClicked(tk2dUIItem item)
	{
		if(!mIsEnabled) return;
		
		// Cycles en to id to zh-CHS and back to en; any other language is left as it is, although
		// labels are still refreshed.
		if(LanguageManager.Instance.language == "en")
		{
			LanguageManager.Instance.ChangeLanguage("id");
			LanguageManager.Instance.SetDefaultLanguage("id");
		}
		else if(LanguageManager.Instance.language == "id")
		{
			LanguageManager.Instance.ChangeLanguage("zh-CHS");
			LanguageManager.Instance.SetDefaultLanguage("zh-CHS");
		}		
		else if(LanguageManager.Instance.language == "zh-CHS")
		{
			LanguageManager.Instance.ChangeLanguage("en");
			LanguageManager.Instance.SetDefaultLanguage("en");
		}
		
		UILocalizationController.instance.refreshLabels();
		UpdateLanguageButtonLabel();
		UpdateFBButtonLabel();
		// Writes the preferences to storage right away instead of waiting for the application to
		// quit.
		PlayerPrefs.Save();
	}
	
	private void UpdateLanguageButtonLabel()
	{
		mLangButtonLabel.text = LanguageManager.Instance.GetTextValue(mLangKey);
	}
	
	public void ToggleMusicClicked(tk2dUIToggleButton item)
	{
		if(!mIsEnabled) return;
		
		// The toggle state drives both the music and the checkbox sprite, so the two stay matched.
		if(item.IsOn)
		{
			mCore.mAudioController.SetMusicOn(true);
			mMusicToggle.SetSprite("Checkbox_ticked");
		}
		else
		{
			mCore.mAudioController.SetMusicOn(false);
			mMusicToggle.SetSprite("Checkbox_unticked");
		}
	}
	
	
	
	
}
