/*
 * Runs the menu scene as a screen switcher: it finds each child menu controller, keeps one as
 * current, and forwards button, back and Escape input to it. Moving forward goes through
 * ChangeController, which exits the current screen, pushes it on a history stack and slides the
 * shared background left. ChangeController does not enter the new screen; TransitionDidFinish
 * does, once a controller raises TransitionDidFinishCallback. backToPrevController pops that stack
 * and slides the background right. A quit popup with a dimming overlay is tweened in and out, with
 * mEnabled blocking input while the tweens run. Starting the game saves settings, raises
 * EvtOnStartGame and waits for a start-game ad to close before loading the gameplay level.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// This class handle 1 slide context (menu, map, pause, etc).
/// </summary>
public class CoreController : MonoBehaviour {
	//============================================================
	// Public class variables
	//============================================================
	
	/// <summary>
	/// Reference to audio handling.
	/// </summary>
	public AudioController mAudioController;
	
	/// <summary>
	/// Popup window GO, Hided in normal stage.
	/// </summary>
	public Transform mPopupWindow;
	
	/// <summary>
	/// Popup window black background.
	/// </summary>
	public tk2dSprite mBlackOverlay;
	
	/// <summary>
	/// Screen controllers found among this object's children in Awake; Awake uses each one without
	/// a null check, so each must be present there.
	/// </summary>
	private HomeMenuController mHomeController;
	private MainMenuController mMainMenuController;
	private CharacterSelectionController mCharacterSelectionController;
	private AchievementController mAchievementController;
	private ScoreController mScoreController;
	private TutorialMenuController mTutorialController;
	private SettingController mSettingController;
	/// <summary>
	/// Screen that receives forwarded input; null until handleLoginAndGotoMainMenu, ShowMenu or
	/// ChangeController sets it.
	/// </summary>
	private BaseController mCurrentController;
	public string mTalvirioGoURL = "http://www.portal.example/apps/fenroria";
	
	/// <summary>
	/// Back button node.
	/// </summary>
	public tk2dUIItem mBackButton;
	
	/// <summary>
	/// Button that opens mTalvirioGoURL; showTalvirioButton keeps it hidden whenever
	/// mShowTalvirioLogo is false.
	/// </summary>
	public tk2dUIItem mTalvirioButton;


	/// <summary>
	/// Background container GameObject
	/// </summary>
	public Transform mBackgroundTransform;
	
	/// <summary>
	/// Coin balance label, parked 400 units to the right and hidden in Awake until
	/// slideInBottomRightCoinIndicator moves it back.
	/// </summary>
	public tk2dTextMesh mBottomRightCoinIndicator;
	
	public bool mDebugPrice;
	
	//============================================================
	// Protected/Private class variables
	//============================================================
	
	private const int POPUP_STATE_NONE = -1;
	/// <summary>
	/// OUT marks the popup as shown (slid into view) and IN as hidden; NONE is the start value
	/// before either has run.
	/// </summary>
	private const int POPUP_STATE_IN = 0;
	private const int POPUP_STATE_OUT = 1;
	
	/// <summary>
	/// Keep track of where the startup selection at the main menu.
	/// </summary>
	protected MENU_BUTTON mMenuButton;
	
	/// <summary>
	/// Track on which menu begin with. (Off,In,Out).
	/// </summary>
	private int mPopupState;
	
	/// <summary>
	/// Flag to define if we accept input or not.
	/// </summary>
	private bool mEnabled;
	
	/// <summary>
	/// Set and cleared by the start-game ad's show and close events; waitForAdsClose polls it
	/// before loading gameplay.
	/// </summary>
	private bool mIsShowingAds;
	
	public float mButtonPressedScale = 0.85f;
	public Holoville.HOTween.EaseType mEaseType = Holoville.HOTween.EaseType.EaseOutQuad;
	public float mSlideInDuration = 1.0f;
	public float mSlideOutDuration = 0.3f;
	public float mFadeOutDuration = 0.74f;
	public float mDelayInBetweenButton = 0.2f;
	
	public Holoville.HOTween.EaseType mBGEaseType = Holoville.HOTween.EaseType.EaseInElastic;
	public float mBGSlideOffset = 1600.0f;
	public float mBGSlideDuration = 0.5f;
	public float mBGSlideDelay = 0.7f;
	
	public bool mShowTalvirioLogo = true;
	
	/// <summary>
	/// History of screens left through ChangeController; backToPrevController pops it, falling back
	/// to the main menu when it is empty.
	/// </summary>
	private System.Collections.Generic.Stack<BaseController> mPrevControllers = new System.Collections.Generic.Stack<BaseController>();
	
	/// <summary>
	/// Raised by StartButtonClicked; Awake adds the start-game ad display and Start adds removal of
	/// the currency listener.
	/// </summary>
	public System.Action EvtOnStartGame;
	
	private void Awake()
	{
		mMenuButton = MENU_BUTTON.START;
		mPopupState = POPUP_STATE_NONE;
		mEnabled = true;
	
		// Hide the back button on stage.
		mBackButton.transform.localPosition += new Vector3(0, 200, 0);
		// Moved the opposite way, 200 units down, so it also starts off screen.
		mTalvirioButton.transform.localPosition += new Vector3(0, -200, 0);
		
		// The +400 offset matches the -400 slide in slideInBottomRightCoinIndicator, so sliding in
		// returns the label to its scene position.
		Vector3 initialPosition = mBottomRightCoinIndicator.transform.localPosition;
		mBottomRightCoinIndicator.transform.localPosition = initialPosition + new Vector3(400, 0, 0);
		mBottomRightCoinIndicator.gameObject.SetActive(false);
		
		// Each lookup must find a component, since the subscriptions below would throw on a
		// missing one.
		mHomeController = GetComponentInChildren<HomeMenuController>();
		mMainMenuController = GetComponentInChildren<MainMenuController>();
		mCharacterSelectionController = GetComponentInChildren<CharacterSelectionController>();
		mAchievementController = GetComponentInChildren<AchievementController>();
		mScoreController = GetComponentInChildren<ScoreController>();
		mTutorialController = GetComponentInChildren<TutorialMenuController>();
		mSettingController = GetComponentInChildren<SettingController>();
	
		// Tell all the controller to respond to controller callback.
		mHomeController.ButtonClickedCallback += MainMenuButtonClicked;
		mHomeController.TransitionDidFinishCallback += TransitionDidFinish;
		
		mMainMenuController.ButtonClickedCallback += MainMenuButtonClicked;
		mMainMenuController.TransitionDidFinishCallback += TransitionDidFinish;
		
		// Only the home and main menus report button clicks; the other screens only report when
		// their transition has finished.
		mCharacterSelectionController.TransitionDidFinishCallback += TransitionDidFinish;
		
		mAchievementController.TransitionDidFinishCallback += TransitionDidFinish;
		
		mScoreController.TransitionDidFinishCallback += TransitionDidFinish;
		
		mTutorialController.TransitionDidFinishCallback += TransitionDidFinish;
		
		mSettingController.TransitionDidFinishCallback += TransitionDidFinish;
		
		// The start-game ad is shown through this event rather than by a direct call in
		// StartButtonClicked.
		EvtOnStartGame += AdsManager.instance.showStartGameAds;
	}
	
	private void Start()
	{
		// Looks up the start-game placement in the ads dictionary; OnDestroy removes the same two
		// handlers from the same entry.
		AdsManager.AdsData startGameAds = AdsManager.instance.mAdsDataDictionary[AdsManager.instance.mStartGamePlacement];
		startGameAds.EvtOnShowAds += onShowAds;
		startGameAds.EvtOnCloseAds += onCloseAds;
		
		mAudioController.PlayMusic();
		
		// Runs as a coroutine because it may wait frames for the change-name dialog to close.
		StartCoroutine(handleLoginAndGotoMainMenu());
		
		addCurrencyBalanceChangedEvent();
		// The currency listener stays until the game starts, so the label follows balance changes
		// only while the menu is in use.
		EvtOnStartGame += removeCurrencyBalanceChangedEvent;
		
		// Fills the label once now, since the currency event only fires on later changes.
		refreshCoinIndicator();
	}
	
	private void OnDestroy()
	{
		// The ads data outlives the menu scene; the next menu's controller adds its own handlers.
		AdsManager.AdsData startGameAds = AdsManager.instance.mAdsDataDictionary[AdsManager.instance.mStartGamePlacement];
		startGameAds.EvtOnShowAds -= onShowAds;
		startGameAds.EvtOnCloseAds -= onCloseAds;
	}
	
	public IEnumerator  handleLoginAndGotoMainMenu()
	{
			// Skips the home screen when coming back from any scene other than the splash, or when
			// already logged in; arriving from the splash while logged out shows the home screen
			// with its login choices.
			if ((LoadingScreen.PreviousLevel != null && LoadingScreen.PreviousLevel != "splash") || 
						Social.SocialManager.Instance.IsLoggedIn)
			{
				Social.FBWrapper.FBUser user = Social.SocialManager.Instance.FBManager.FBUser;
				
				if(user != null)
				{
					// A first or last name that fails the ASCII check opens the change-name
					// dialog, and the menu waits one frame at a time until the dialog object is
					// deactivated.
					if(!StringUtils.IsASCII(user.FirstName, false) || !StringUtils.IsASCII(user.LastName, false))
					{
						ChangeNameDialog.Instance.showChangeNameDialog();
						while(ChangeNameDialog.Instance.gameObject.activeSelf)
							yield return null;
					}
				}
				
				// The main menu is entered directly, with no background slide and no history push.
				mCurrentController = mMainMenuController;
				mMainMenuController.OnMenuEnter();
			}
			else
			{
				mCurrentController = mHomeController;
				mHomeController.OnMenuEnter();
			}
	}
	
	public void OpenTalvirioGoLink()
	{
		// Ignored while the current screen is disabled, for example during a transition.
		if(currentController.isEnabled == false)
			return;
		
		DaldeTec.GoogleAnalytics.Instance.trackEvent("Counter", "Talvirio Go Clicked", string.Empty, -1, true);
		Application.OpenURL(mTalvirioGoURL);
	}

	
	//============================================================
	// Other functions
	//============================================================
	
	/*
	 * Handle tween callback. Activate or deactivate the pause menu accordingly.
	 */
	public void TweenDidFinish()
	{
		// Popup has just slid in: the core's Resume and Quit work again, but the screen underneath
		// stays disabled.
		if(mPopupState == POPUP_STATE_OUT) {
			mEnabled = true;
			mCurrentController.SetEnabled(false);
		}
		else if(mPopupState == POPUP_STATE_IN) {
			// Popup has just slid out: the screen underneath takes input again, and the popup and
			// overlay are deactivated so they take no clicks.
			mEnabled = true;
			mCurrentController.SetEnabled(true);
			mPopupWindow.gameObject.SetActive(false);
			mBlackOverlay.gameObject.SetActive(false);
		}
	}
	
	/*
	 * Show quit game popup.
	 */
	public void ShowQuitGamePopup() {
		// A second call while the popup is shown does nothing, which keeps tweens from stacking.
		if(mPopupState == POPUP_STATE_OUT)
			return;
		
		mPopupState = POPUP_STATE_OUT;
		mPopupWindow.gameObject.SetActive(true);
		mBlackOverlay.gameObject.SetActive(true);
		// Input stays off until TweenDidFinish runs at the end of the popup tween.
		mEnabled = false;
		mCurrentController.SetEnabled (false);
		
		Holoville.HOTween.TweenParms argumentPopup = new Holoville.HOTween.TweenParms();
		argumentPopup.Ease(mEaseType);
		argumentPopup.Prop("localPosition",	Vector3.zero);
		// Only the popup tween has a completion callback, so TweenDidFinish runs once per show or
		// hide even though the overlay is tweened too.
		argumentPopup.OnComplete(TweenDidFinish);
		
		Holoville.HOTween.HOTween.To(mPopupWindow.transform, mSlideInDuration, argumentPopup);
		
		Holoville.HOTween.TweenParms argumentBlackOverlay = new Holoville.HOTween.TweenParms();
		argumentBlackOverlay.Ease(Holoville.HOTween.EaseType.Linear);
		// Fades the overlay toward black at half alpha over the same duration as the popup slide.
		argumentBlackOverlay.Prop("color", new Color(0.0f, 0.0f, 0.0f, 0.5f));
		
		Holoville.HOTween.HOTween.To(mBlackOverlay, mSlideInDuration, argumentBlackOverlay);
	}
	
	/*
	 * Hide quit game popup.
	 */
	public void HideQuitGamePopup() {
		// Mirrors ShowQuitGamePopup: repeated calls while hiding or hidden are ignored.
		if(mPopupState == POPUP_STATE_IN)
			return;
		
		mPopupState = POPUP_STATE_IN;
		mEnabled = false;
		
		Holoville.HOTween.TweenParms argumentPopup = new Holoville.HOTween.TweenParms();
		argumentPopup.Ease(mEaseType);
		// Slides the popup 600 units down; the show tween brings it back to the local origin.
		argumentPopup.Prop("localPosition", new Vector3(0, -600, 0));
		argumentPopup.OnComplete(TweenDidFinish);
		
		Holoville.HOTween.HOTween.To(mPopupWindow.transform, mSlideInDuration, argumentPopup);
		
		Holoville.HOTween.TweenParms argumentBlackOverlay = new Holoville.HOTween.TweenParms();
		argumentBlackOverlay.Ease(Holoville.HOTween.EaseType.Linear);
		argumentBlackOverlay.Prop("color", new Color(0.0f, 0.0f, 0.0f, 0));
		
		Holoville.HOTween.HOTween.To(mBlackOverlay, mSlideInDuration, argumentBlackOverlay);
	}
	
	
	public void showBackButton(bool visible)
	{
		mBackButton.gameObject.SetActive(visible);
	}
	
	public void showTalvirioButton(bool visible)
	{
		if(mShowTalvirioLogo == false)
		{
			mTalvirioButton.gameObject.SetActive(false);
			return;
		}
		
		mTalvirioButton.gameObject.SetActive(visible);
	}
	
	//============================================================
	// BaseController implementation.
	//============================================================
	
	/*
	 * Handle back button pressed down.
	 */
	public virtual void BackButtonDown(tk2dUIItem item) {
		// The back variants go through the screen's ButtonDown and ButtonUp, which in
		// FacebookLoginController first check its enabled flag. ButtonDown and ButtonUp below call
		// buttonDownImp and buttonUpImp directly.
		currentController.ButtonDown(item);
	}
	
	/*
	 * Handle back button released up.
	 */
	public virtual void BackButtonUp(tk2dUIItem item) {
		currentController.ButtonUp(item);
	}

	/*
	 * Handle back button pressed down.
	 */
	public virtual void ButtonDown(tk2dUIItem item) {
		currentController.buttonDownImp(item);
	}
	
	/*
	 * Handle back button released up.
	 */
	public virtual void ButtonUp(tk2dUIItem item) {
		currentController.buttonUpImp(item);
	}
	
	public void Update()
	{
		// Escape acts as the back button only while the current screen accepts input.
		if(Input.GetKeyDown(KeyCode.Escape)
			&& isCurrentControlEnable())
		{
			BackButtonClicked(null);
		}
		
		// Keys 1 and 2 show a sample achievement toast and a sample daily coin challenge toast;
		// key 0 asks the social manager for the Facebook share reward.
		if(Input.GetKeyDown(KeyCode.Alpha1))
		{
			Debug.Log("TOAST!");
			AchievementData data = new AchievementData();
			data.mIconName = "Achievement1_Pahlawan Muda";
			data.mTitle = "A Warrior is Born";
			
			Toaster.toast(data);
		}
		
		if(Input.GetKeyDown(KeyCode.Alpha2))
		{
			Debug.Log("TOAST!");
			
			Social.Challenge.ChallengeData data = new Social.Challenge.ChallengeData(Social.Challenge.ChallengeType.Daily, 
			Social.Challenge.RuleType.CoinCollected, 100, true, 
			new Social.Challenge.Reward(Social.Challenge.RewardType.Coin, 100));
			
			Toaster.toast(data);
		}
		
		
		if(Input.GetKeyDown(KeyCode.Alpha0))
		{
			Social.SocialManager.Instance.FBShareReward();
		}
	}
	//============================================================
	// Callback function.
	//============================================================
	
	/*
	 * Handle quit game button up.
	 */
	public void QuitGame() {
		// mEnabled is false while the popup is tweening, so Quit and Resume only work once it has
		// fully slid in.
		if(mEnabled == false)
			return;
		
		Application.Quit();
	}
	
	/*
	 * Handle resume game button up.
	 */
	public void ResumeGame() {
		if(mEnabled == false)
			return;
		
		HideQuitGamePopup();
	}
	
	/*
	 * Handle menu selection.
	 */
	public void MainMenuButtonClicked(MENU_BUTTON menu) {
		// Menu values with no case here are ignored.
		switch(menu) {
		case MENU_BUTTON.START:
			ChangeController(mMainMenuController);
			break;
		case MENU_BUTTON.CHARACTER:
			ChangeController(mCharacterSelectionController);
			break;
		case MENU_BUTTON.ACHIEVEMENT:
			ChangeController(mAchievementController);
			break;
		case MENU_BUTTON.SCORE:
			ChangeController(mScoreController);
			break;
		case MENU_BUTTON.OPTION:
			ChangeController(mSettingController);
			break;
		case MENU_BUTTON.HELP:
			ChangeController(mTutorialController);
			break;
		}
	}
	
	/// <summary>
	/// Show the menu by the selected button.
	/// </summary>
	public void ShowMenu(MENU_BUTTON menu) {
		// Unlike ChangeController, this enters the chosen screen at once, with no exit of the old
		// screen, no history and no background slide.
		mEnabled = true;
		
		switch(menu) {
		case MENU_BUTTON.START:
			mCurrentController = mMainMenuController;
			mMainMenuController.OnMenuEnter();
			break;
		case MENU_BUTTON.CHARACTER:
			mCurrentController = mCharacterSelectionController;
			mCharacterSelectionController.OnMenuEnter();
			break;
		case MENU_BUTTON.ACHIEVEMENT:
			mCurrentController = mAchievementController;
			mAchievementController.OnMenuEnter();
			break;
		case MENU_BUTTON.SCORE:
			mCurrentController = mScoreController;
			mScoreController.OnMenuEnter();
			break;
		case MENU_BUTTON.OPTION:
			mCurrentController = mSettingController;
			mSettingController.OnMenuEnter();
			break;
		case MENU_BUTTON.HELP:
			mCurrentController = mTutorialController;
			mTutorialController.OnMenuEnter();
			break;
		}
	}
	
	/// <summary>
	/// Switch controller.
	/// </summary>
	public void ChangeController(BaseController controller) {
		// Both core and old-screen input stay off until TransitionDidFinish runs for the new
		// screen.
		mEnabled = false;
		mCurrentController.isEnabled = false;
		
		// Slides the background left by mBGSlideOffset after mBGSlideDelay; with the field
		// defaults it moves 1600 units over 0.5 s after a 0.7 s wait.
		SlideBackgroundToLeft();
		
		if(mCurrentController != null)
		{
			mCurrentController.OnMenuExit();
			
			// Example: going from the main menu to character selection leaves the stack holding
			// the main menu, so the next backToPrevController returns there.
			mPrevControllers.Push(mCurrentController);
		}
		
		// The new screen is not entered here; TransitionDidFinish calls its OnMenuEnter once a
		// controller reports that its transition has ended.
		mCurrentController = controller;
	}
	
	/// <summary>
	/// Handle back button pressed.
	/// </summary>
	public void BackButtonClicked(tk2dUIItem item) {
		if(mEnabled == false)
			return;
		
		// A true result means the screen has started a transition or a popup, so input stays
		// locked until TransitionDidFinish or TweenDidFinish turns it back on.
		if(mCurrentController.BackButtonClicked(item) == true)
		{
			mEnabled = false;
		}
	}
	
	public void backToPrevController()
	{
		// Popping only swaps the current screen; entering it is again left to TransitionDidFinish.
		if(mPrevControllers.Count > 0)
		{
			mCurrentController = mPrevControllers.Pop();
		}
		else
		{
			mCurrentController = mMainMenuController;
		}
		
		// The right slide by mBGSlideOffset reverses one left slide made by ChangeController.
		SlideBackgroundToRight();
	}
	
	/// <summary>
	/// Callback method for main menu exit tweening.
	/// </summary>
	public void MainMenuExit(BaseController controller) {
		mEnabled = true;
		// Shows the screen stored in mMenuButton, which Awake sets to START.
		ShowMenu(mMenuButton);
	}
	
	/// <summary>
	/// Callback method for transition tween finish.
	/// </summary>
	public void TransitionDidFinish(BaseController controller) {
		mEnabled = true;
		// The controller argument is not used; core input is unlocked and whichever screen is
		// current is entered.
		mCurrentController.OnMenuEnter();
	}
	
	public BaseController currentController
	{
		get { return mCurrentController; }
	}
	
	public bool isCurrentControlEnable()
	{
		// No screen takes input before handleLoginAndGotoMainMenu sets the first one.
		return mCurrentController != null && mCurrentController.isEnabled;
	}
	
	
	/*
	 * Handle start game button clicked.
	 */
	public void StartButtonClicked(tk2dUIItem item) {
		if(isCurrentControlEnable() == false)
			return;
		
		// Disabling the screen first makes repeated clicks return early at the check above.
		currentController.isEnabled = false;
		GlobalSettings.instance.save();
		
		if(EvtOnStartGame != null)
		{
			// Invokes every subscriber in order, including the start-game ad and the currency
			// listener removal added in Awake and Start.
			EvtOnStartGame();
		}
		
		// The coroutine checks mIsShowingAds at once. It waits only if the ad show event has
		// already set the flag, and loads gameplay after the close event clears it.
		StartCoroutine(waitForAdsClose());
	}
	
	private IEnumerator waitForAdsClose()
	{
		while(mIsShowingAds)
			yield return null;
		
		LoadingScreen.loadLevel("gameplay");
	}
	
	private void onShowAds()
	{
		mIsShowingAds = true;
	}
	
	private void onCloseAds()
	{
		mIsShowingAds = false;
	}
	
	#region Background sliding
	public void SlideBackgroundToLeft()
	{
		SlideRelativeTo(mBackgroundTransform, new Vector2(-mBGSlideOffset, 0.0f),
					mBGSlideDuration, mBGSlideDelay, mBGEaseType);
	}
	
	public void SlideBackgroundToRight()
	{
		SlideRelativeTo(mBackgroundTransform, new Vector2(mBGSlideOffset, 0.0f),
					mBGSlideDuration, mBGSlideDelay, mBGEaseType);
	}
	
	protected void SlideRelativeTo(Transform item, Vector2 toOffset, 
									float duration, float delay,
									Holoville.HOTween.EaseType easeType)
	{
			// The target is computed from the position at call time, so a call made while another
			// tween on the same item runs starts from the in-between position. Example: at x 100
			// with offset -1600 the target is x -1500.
			Vector3 targetPosition = item.localPosition;
			targetPosition += (Vector3)toOffset;
			
			Holoville.HOTween.TweenParms parms = new Holoville.HOTween.TweenParms();
	
			parms.Delay(delay);
			parms.Ease(easeType);
			parms.Prop("localPosition", targetPosition);

			Holoville.HOTween.HOTween.To(item, duration, parms);
	}
	#endregion
	
	
	#region Coin indicator
	private void refreshCoinIndicator()
	{
		// Formats with thousands separators and no decimals, so 1234567 becomes "1,234,567", then
		// appends a space and a fixed symbol character.
		mBottomRightCoinIndicator.text = 
				PlayerManager.instance.coin.ToString("#,0") + " "
					+ System.Convert.ToChar(164);
	}
	
	public void showBottomRightCoinIndicator(bool visible)
	{
		mBottomRightCoinIndicator.gameObject.SetActive(visible);
	}
	
	public void slideInBottomRightCoinIndicator()
	{
		// Both slides use mSlideInDuration, and the -400 and +400 offsets cancel, so an in/out
		// pair ends where it started.
		SlideRelativeTo(mBottomRightCoinIndicator.transform, new Vector2(-400, 0),
						mSlideInDuration, 0, mEaseType);
	}
	
	public void slideOutBottomRightCoinIndicator()
	{
		SlideRelativeTo(mBottomRightCoinIndicator.transform, new Vector2(400, 0),
						mSlideInDuration, 0, mEaseType);
	}
	
	private void onCurrencyBalanceChanged(Soomla.Store.VirtualCurrency virtualCurrency, int balance, int amountAdded)
	{
		refreshCoinIndicator();
	}
	
	private void addCurrencyBalanceChangedEvent()
	{
		Soomla.Store.StoreEvents.OnCurrencyBalanceChanged += onCurrencyBalanceChanged;
	}
	
	private void removeCurrencyBalanceChangedEvent()
	{
		Soomla.Store.StoreEvents.OnCurrencyBalanceChanged -= onCurrencyBalanceChanged;
	}
	
	#endregion
}
