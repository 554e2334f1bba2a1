/*
 * Runs the account login panel. It slides in and out like the other menus, opens the registration
 * page, and sends the typed id and password through SSOQuery, polling the result tree in a
 * coroutine. On success it stores a PlayerPrefs flag, exits and re-enables character selection; on
 * failure it slides in an error message. Dismissing the message starts a half-second delay in
 * LateUpdate, after which mIsEnabled is set back to true.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TalvirioFenroRiaLoginController : BaseController 
{
	public GameObject mTalvirioFenroRiaLoginGO;
	public GameObject mErrorMessageGO;
	public tk2dTextMesh mErrorTitle;
	public tk2dTextMesh mErrorDesc;
	public GameObject mBlockInputOverlayGO;
	
	public tk2dUIItem mRegisterButton;
	public tk2dUIItem mLoginButton;
	
	public tk2dUITextInput mTextInputID;
	public tk2dUITextInput mTextInputPwd;
	
	public CharacterSelectionController mCharacterSelectionController;
	
	/// <summary>
	/// Set when the error message is dismissed; LateUpdate then counts mTime up to 1 before
	/// re-enabling the panel.
	/// </summary>
	private bool mReadyToEnable = false;
	private float mTime = 0.0f;

	public string mRegisterURL = "https://login.example/ssowebv3/registration.aspx?pid=acm";
	public string mPrefsKey_FirstPressSeriGala = "isSeriGalaFirstPressed";
	
	protected override void Awake()
	{
		base.Awake();
		
		SetVisible(false);
		// The error message starts with its collider off; onErrorMessage turns it on.
		mErrorMessageGO.GetComponent<Collider2D>().enabled = false;
		mBlockInputOverlayGO.SetActive(false);
	}
	
	private void LateUpdate()
	{
		if(mReadyToEnable)
		{
			// Dividing by 0.5 makes mTime reach 1 after half a second, e.g. 30 frames at 1/60 s
			// each.
			mTime += Time.deltaTime / 0.5f;
			if(mTime >= 1f)
			{
				mErrorMessageGO.GetComponent<Collider2D>().enabled = false;
				mIsEnabled=true;
				
				mReadyToEnable = false;
				mTime = 0f;
			}
		}
	}
	
	#region Slide
	
	protected override void SetVisible(bool visible)
	{
		mTalvirioFenroRiaLoginGO.SetActive(visible);
	}
	
	public override void OnMenuEnter()
	{
		base.OnMenuEnter ();
		mCore.mAudioController.PlaySlideSFX();
		SetVisible(true);
		
		// After the first entry, the panel moves down 600 from where OnMenuExit left it; the first
		// time, it slides in from 600 above.
		if(!mIsFirstTime)
		{
			SlideRelativeTo(mTalvirioFenroRiaLoginGO.transform, new Vector2(0.0f, -600.0f), mCore.mSlideInDuration, 0.0f, mCore.mEaseType, true);
		}else
		{
			SlideRelativeFrom(mTalvirioFenroRiaLoginGO.transform, new Vector2(0.0f, 600.0f), mCore.mSlideInDuration, 0.0f, mCore.mEaseType, true);
		}
		
		mIsFirstTime = false;
	}
	
	public override void OnMenuExit()
	{
		base.OnMenuExit ();
		SlideRelativeTo(mTalvirioFenroRiaLoginGO.transform, new Vector2(0.0f, 600.0f), mCore.mSlideInDuration, 0.0f, mCore.mEaseType, true);
	}
	#endregion
	
	#region BUTTON LOGIN
	public void registerButton()
	{
		mCore.mAudioController.PlayButtonSFX();
		// Open URL in Browser
		Application.OpenURL(mRegisterURL);
	}

	public void loginButton()
	{
		mCore.mAudioController.PlayButtonSFX();
		// The overlay and progress indicator stay up until talvirioGoLogin has a result.
		mBlockInputOverlayGO.SetActive(true);
		
		ProgressHandler.instance.showProgress(true);
		Debug.Log("TalvirioGo Login with " + mTextInputID.Text);
		// The field text is read now and passed to the coroutine.
		StartCoroutine(talvirioGoLogin(mTextInputID.Text, mTextInputPwd.Text));
	}

	private IEnumerator talvirioGoLogin(string id, string pwd)
	{
		bool isLoginSuccess = true;
		// Have to init Simple Tree!!!! otherwise  old data will remain after second query.
    SimpleTree<DictionaryEntry> result = new SimpleTree<DictionaryEntry>();

		// login fills result over later frames; the loop waits one frame at a time until the tree
		// has any child node.
		SSOQuery.Instance.login(id, pwd, result);

		while(result.Children.Count == 0)
		{
			yield return null;
		}

		string errorTitle = string.Empty;
		string errorDesc = string.Empty;
		string loginResult = result.getTreeValue("Login5Response/Login5Result/Result");

		// An HTTPError node is checked first. Otherwise a missing or "false" Result is a failure,
		// with the server's ResultUIMessage (or an empty string) as the detail. Any other Result
		// value counts as success.
		if(result.getTreeValue("HTTPError") != null)
		{
			errorTitle = LanguageManager.Instance.GetTextValue("HTTPError");
			errorDesc = result.getTreeValue("HTTPError");
			isLoginSuccess = false;
		}else if(loginResult == null || loginResult == "false")
		{
			errorTitle = LanguageManager.Instance.GetTextValue("Error");
			errorDesc = result.getTreeValue("Login5Response/Login5Result/ResultUIMessage") ?? string.Empty;
			isLoginSuccess = false;
		}

		// The overlay and progress indicator are cleared on both paths before the outcome is
		// handled.
		mBlockInputOverlayGO.SetActive(false);
		ProgressHandler.instance.hideProgress();

		if(isLoginSuccess)
		{
			loginSuccess();
			OnMenuExit();
			mCharacterSelectionController.isEnabled = true;
		}else
		{
			loginFail(errorTitle, errorDesc);
		}
	}

	public void loginSuccess()
	{
		Debug.Log("TalvirioFenroRia Login Successs");
		// Stores 1 under the configured key and saves PlayerPrefs at once.
		PlayerPrefs.SetInt(mPrefsKey_FirstPressSeriGala, 1);
		PlayerPrefs.Save();
	}
	
	public void loginFail(string errorTitle="ErrorTitle", string errorDesc="ErrorDesc")
	{
		Debug.Log("TalvirioFenroRia Login Fail");
		onErrorMessage(errorTitle, errorDesc);
	}
	
	private void resetCharacterToPreviousSelected()
	{
		mCharacterSelectionController.backToPreviousSelectedCharacter();
	}
	
	public void onErrorMessage(string errorTitle, string errorDesc)
	{
		mErrorTitle.text = errorTitle;
		mErrorDesc.text = errorDesc;
		mErrorMessageGO.GetComponent<Collider2D>().enabled = true;
		// The collider is enabled, and the message slides to position (0, 0).
		SlideTo(mErrorMessageGO.transform, new Vector2(0.0f, 0.0f), mCore.mSlideInDuration, 0.0f, mCore.mEaseType);
	}
	
	public void onErrorMessageDisable()
	{
		mReadyToEnable = true;
		// Moves the message to y 600 and arms the delayed re-enable in LateUpdate.
		SlideTo(mErrorMessageGO.transform, new Vector2(0.0f, 600.0f), mCore.mSlideInDuration, 0.0f, mCore.mEaseType);
	}
	
	public override bool BackButtonClicked(tk2dUIItem item)
  {    
    // Does nothing while the panel is disabled. Otherwise it restores the previously selected
    // character, leaves the panel and re-enables character selection. It returns false either way.
    if(!mIsEnabled) return false;
    resetCharacterToPreviousSelected();
    OnMenuExit();
    mCharacterSelectionController.isEnabled = true;
    return false;
  }
	#endregion
}
