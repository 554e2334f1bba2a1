/*
 * Runs the home screen, which offers Facebook login or offline play. Both routes end in
 * StartGameOffline, which raises the START menu click and slides the screen out. A Facebook
 * session found by the social manager also triggers that path until OnMenuExit unsubscribes. Back
 * on this screen opens the quit popup.
 */
using UnityEngine;
using System.Collections;

public class HomeMenuController : BaseController {
	
	public tk2dUIItem 	mFBButton;
	public tk2dUIItem 	mOfflineButton;
	public tk2dTextMesh mHomeLabel;
	
	protected override void Awake()
	{
		base.Awake();
		
		Social.SocialManager.Instance.FBSessionFoundCallback += FBSessionFoundCallback;
	}
	
	void Start()
	{
		SetVisible(false);
	}
	
	//============================================================
	// BaseController implementation
	//============================================================
	
	public override bool BackButtonClicked(tk2dUIItem item) {
		if(mIsEnabled == false)
			return false;
		
		// Returning true tells the core to lock its input until the popup tween ends.
		mCore.ShowQuitGamePopup();
		
		return true;
	}
	protected override void SetVisible(bool visible)
	{
		mFBButton.transform.parent.gameObject.SetActive(visible);
		mHomeLabel.gameObject.SetActive(visible);
		
		showTalvirioButton(visible);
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
		
		mIsEnabled = false;
		// Both buttons lose their colliders and are dimmed to half alpha while the login runs;
		// they are restored after either outcome.
		mFBButton.collider2D.enabled = mOfflineButton.collider2D.enabled = false;
		
		tk2dBaseSprite spriteFB = mFBButton.gameObject.GetComponentInChildren<tk2dBaseSprite>();
		tk2dBaseSprite spriteOFF = mOfflineButton.GetComponentInChildren<tk2dBaseSprite>();
		spriteOFF.color = spriteFB.color = new Color(1, 1, 1, 0.5f);
		
		ProgressHandler.instance.showProgress(true);
		
		Social.FBWrapper.FBRequestResult result = new Social.FBWrapper.FBRequestResult();
		yield return StartCoroutine(Social.SocialManager.Instance.Login(result));
		
		// Re-enabled before the success branch so the guard in StartGameOffline lets the call
		// through.
		mIsEnabled = true;
		
		if(result.Success)
		{
			Social.FBWrapper.FBUser user = Social.SocialManager.Instance.FBManager.FBUser;
			
			// Names that fail the ASCII check open the change-name dialog, and play waits frame by
			// frame until the dialog is closed.
			if(!StringUtils.IsASCII(user.FirstName, false)
				|| !StringUtils.IsASCII(user.LastName, false))
			{
				ChangeNameDialog.Instance.showChangeNameDialog();

				while(ChangeNameDialog.Instance.gameObject.activeSelf)
					yield return null;
			}
			
			Debug.Log("Welcome " + user.Name);
			
			StartGameOffline(null);
		}
		else
		{
			Debug.Log( result.ErrorMessage );
			Debug.Log("Login FAILED!");
		}
		
		mFBButton.collider2D.enabled = mOfflineButton.collider2D.enabled = true;
		spriteOFF.color = spriteFB.color = Color.white;
		
		ProgressHandler.instance.hideProgress();
	}
	
	public void StartGameOffline(tk2dUIItem item)
	{
		if(mIsEnabled == false)
			return;
		
		if(ButtonClickedCallback != null)
		{
			// The core maps START to ChangeController for the main menu.
			ButtonClickedCallback(MENU_BUTTON.START);
		}
		
		OnMenuExit();
	}
	
	public override void OnMenuEnter()
	{
		base.OnMenuEnter();
			
		SetVisible(true);
		
		tk2dSlicedSprite labelUIFB =  mFBButton.gameObject.GetComponentInChildren<tk2dSlicedSprite>();
		labelUIFB.SetSprite("login to facebook button_" + LanguageManager.Instance.language);
		
		tk2dSlicedSprite labelUIOffline =  mOfflineButton.GetComponentInChildren<tk2dSlicedSprite>();
		labelUIOffline.SetSprite("play offline button_" + LanguageManager.Instance.language);
		
		// Moves the background right by mBGSlideOffset at once, so the left slide made by
		// ChangeController on leaving this screen brings it back; for example x 0 becomes 1600 and
		// then returns to 0.
		Vector3 targetPosition = mCore.mBackgroundTransform.localPosition;
		targetPosition.x += mCore.mBGSlideOffset;
		mCore.mBackgroundTransform.localPosition = targetPosition;
		
		talvirioButtonSlideIn(false);
		
		SlideRelativeFrom(mHomeLabel.transform, new Vector2(0.0f, -300.0f), mCore.mSlideInDuration * 0.5f, 0.0f, mCore.mEaseType);
		SlideRelativeFrom(mFBButton.transform, new Vector2(0.0f, 600.0f), mCore.mSlideInDuration, 0.0f, mCore.mEaseType);
		SlideRelativeFrom(mOfflineButton.transform, new Vector2(0.0f, -600.0f), mCore.mSlideInDuration, 0.0f, mCore.mEaseType, true);
	}
	
	public override void OnMenuExit()
	{
		base.OnMenuExit();
		
		talvirioButtonSlideOut(false);
		
		SlideRelativeTo (mHomeLabel.transform, new Vector2(0.0f, -300.0f), mCore.mSlideInDuration * 0.5f, 0.0f, mCore.mEaseType);
		SlideRelativeTo (mFBButton.transform, new Vector2(0.0f, 600.0f), mCore.mSlideInDuration, 0.0f, mCore.mEaseType);
		SlideRelativeTo (mOfflineButton.transform, new Vector2(0.0f, -600.0f), mCore.mSlideInDuration, 0.0f, mCore.mEaseType, true);

		// Stops a later session callback from starting play again after this screen has been left.
		Social.SocialManager.Instance.FBSessionFoundCallback -= FBSessionFoundCallback;
	}
	
	private void FBSessionFoundCallback()
	{
		StartGameOffline(null);
	}
}
