/*
 * Builds a level-selection menu with one LevelButton per LevelDetails entry, placed in a layout
 * container and toggle group, and keeps the selected level, lock states and a locked-level panel
 * in step with LevelStats, achievement sync and Facebook login. Each time the menu is entered,
 * unlock status is worked out again, button sprites and login buttons are refreshed, the last
 * level is selected again and the panels slide in. Picking a locked level shakes that button's
 * login button when the player is logged out; otherwise it opens a panel offering a coin unlock or
 * a trip to the store. Unlock prices may be replaced once global settings arrive from a query.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Social;
using Social.FBWrapper;
using Holoville.HOTween;
using Holoville.HOTween.Core;

/// <summary>
/// One button per level. Its lock flag only decides whether the login button is shown, and it
/// forwards the login button's down, up and click events to the delegates the controller assigns in
/// setupLevelButton.
/// </summary>
public class LevelButton : MonoBehaviour
{
	public tk2dSprite mSprite;
	public tk2dTextMesh mTextMesh;
	
	/// <summary>
	/// Changing this alone changes no visuals; it is read only by refreshFacebookStatus.
	/// </summary>
	private bool mIsLocked;
	public GameObject mFBLoginButton;
	public tk2dBaseSprite mFBButtonImage;
	
	public Action<tk2dUIItem> EvtButtonDown;
	public Action<tk2dUIItem> EvtButtonUp;
	/// <summary>
	/// Returns an IEnumerator so the click handler can run as a coroutine and be waited on by
	/// FBLoginButtonClicked.
	/// </summary>
	public Func<tk2dUIItem, IEnumerator> EvtFBLoginButtonClicked;
	
	public void setLocked(bool locked)
	{
		mIsLocked = locked;
	}
	
	public void setSpriteByName(string spriteName)
	{
		mSprite.SetSprite(spriteName);
	}
	
	public void setText(string text)
	{
		mTextMesh.text = text;
		// Sets the mesh's character capacity to exactly this text's length, so longer translations
		// are not cut off.
		mTextMesh.maxChars = text.Length;
	}
	
	public void setSpriteOrder(int order)
	{
		mSprite.SortingOrder = order;
	}
	
	public void refreshFacebookStatus()
	{
		// Visible only for a locked level while the player is logged out; when logged in, the
		// button hides even on locked levels.
		mFBLoginButton.SetActive(mIsLocked && !SocialManager.Instance.IsLoggedIn);
		// The sprite name ends with the current language, so each language needs its own sprite.
		mFBButtonImage.SetSprite("login to facebook button_" + LanguageManager.Instance.language);
	}
	
	#region FB Login Button Event Handler
	public void FBButtonDown(tk2dUIItem item)
	{
		// The delegates may be unassigned, so each call is null-checked.
		if(EvtButtonDown != null)
		{
			EvtButtonDown(item);
		}
	}
	
	public void FBButtonUp(tk2dUIItem item)
	{
		if(EvtButtonUp!= null)
		{
			EvtButtonUp(item);
		}
	}
	
	public IEnumerator FBLoginButtonClicked(tk2dUIItem item)
	{
		if(EvtFBLoginButtonClicked != null)
		{
			// The handler runs on this button's own MonoBehaviour, and this coroutine ends only
			// when the handler's coroutine finishes.
			yield return StartCoroutine(EvtFBLoginButtonClicked(item));
		}
	}
	#endregion
}

public class LevelSelectionController : BaseController
{
	#region SerializeField
	public GameObject mLevelSelectionMenu;
	public GameObject mLevelButtonPrefab;
	
	public Transform mTitleTransform;
	public Transform mStartButtonTransform;
	
	public Transform mButtonHolderTransform;
	public Transform mSelectedOverlay;
	
	public tk2dUIToggleButtonGroup mToggleButtonGroup;
	
	public Transform mLevelHolderTransform;
	public tk2dUILayoutContainerSizer mButtonHolderContainerSizer;
	#endregion
	
	public List<LevelDetails> mLevelDetailsList = new List<LevelDetails>();
	
	/// <summary>
	/// mSelectedIndex is the highlighted entry; mPreviousSelectedIndex is the last selection that
	/// was kept, and the menu falls back to it when the locked panel closes on a still-locked
	/// level.
	/// </summary>
	private int mSelectedIndex = 0;
	private int mPreviousSelectedIndex = 0;
	private List<LevelButton> mLevelButtonList = new List<LevelButton>();
	
	/// <summary>
	/// True while the locked panel is shown, and kept true while the store opened from that panel
	/// is active, so OnMenuEnter reopens the panel on return.
	/// </summary>
	private bool mLockedMessageSlideIn = false;
	public GameObject mLockedMessage;
	/// <summary>
	/// Resting (hidden) y of the panel, read once in Awake; SlideOutLockedMessage moves the panel
	/// back to it.
	/// </summary>
	private float mLockedMessageOffset;
	public tk2dTextMesh mLevelLockedMessage;
	public string mLevelLockedMessageKey = "LevelUnlockedRequirement";
	public GameObject mUnlockButton;
	public GameObject mGoToStoreButton;
	
	/// <summary>
	/// Index saved before switching to the store and selected again when the menu is re-entered.
	/// </summary>
	private int mUnlockSelectedIndex;
	
	public BaseController mStoreController;
	
	/// <summary>
	/// When set, every unlock price counts as 0 in the checks, the message and the deduction.
	/// </summary>
	private bool mDebugPrice = false;
	
	/// <summary>
	/// Ease and step durations for the three-step shake of a login button in onLevelChanged.
	/// </summary>
	public EaseType mShakeEaseType;
	public float mShakeDuration1 = 0.05f;
	public float mShakeDuration2 = 0.07f;
	public float mShakeDuration3 = 0.05f;
	
	protected override void Awake()
	{
		base.Awake();
		
		// Read before any slide moves the panel, so it holds the resting position.
		mLockedMessageOffset = mLockedMessage.transform.localPosition.y;
		mLockedMessage.gameObject.SetActive(false);
		// The list is serialized and may come filled from the inspector; the built-in defaults are
		// used only when it is empty.
		if(mLevelDetailsList.Count <= 0)
		{
			fillInLevelDetails();
		}
		
		TransitionDidFinishCallback += coreController.TransitionDidFinish;
		
		// The menu stays hidden until OnMenuEnter shows it.
		SetVisible(false);
	}
	
	void Start()
	{
		mDebugPrice = coreController.mDebugPrice;
		// Unlocks levels with earned achievements (or resets LevelStats if not synced yet) before
		// the buttons are built.
		checkLevelRelatedAchievementStatus();
		// Runs the same check again whenever the achievement sync finishes.
		SocialManager.Instance.AchievementManager.EvtOnFBAchievementSyncFinished += checkLevelRelatedAchievementStatus;
		
		setupLevelButton();
		
		LanguageManager.Instance.OnChangeLanguage += onChangeLanguage;
		
		// Prices are filled in later, once the query result exists.
		StartCoroutine(getGlobalSettingsFromQuery());
	}
	
	void selectLastSelected()
	{
		// A logged-out player always starts on the first level.
		if(!SocialManager.Instance.IsLoggedIn)
		{
			setSelectedLevelAccordingIndex(0, true);
		}
		else
		{
			// If no entry matches the saved name, the selection is left unchanged.
			for(int a = 0; a < mLevelDetailsList.Count; a++)
			{
				if(mLevelDetailsList[a].mLevelName == GlobalSettings.instance.mLevelSelected)
				{
					// A saved level that is locked now (unlocks are reset until the sync) gives way
					// to the first.
					setSelectedLevelAccordingIndex(mLevelDetailsList[a].mIsLevelLocked ? 0 : a, true);
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// Polls once per frame until the query settings exist, then overrides each level's unlock
	/// price from the key "Level" + name + "UnlockPrice", for example
	/// "LevelAbandonedSchoolUnlockPrice". DestroyedTown is skipped because checkUnlockStatus keeps
	/// it unlocked anyway.
	/// </summary>
	IEnumerator getGlobalSettingsFromQuery()
	{
		while(GlobalSettings.instance.globalSettingsFromQuery == null)
		{
			yield return null;
		}
		
		Hashtable globalSettingsQuery = GlobalSettings.instance.globalSettingsFromQuery;
		
		foreach(LevelDetails levelDetails in mLevelDetailsList)
		{
			if(levelDetails.mLevelName == "DestroyedTown")
			{
				continue;
			}
			
			string key = "Level" + levelDetails.mLevelName + "UnlockPrice";
			
			if(globalSettingsQuery.ContainsKey(key))
			{
				// The value is unboxed as a double and truncated, for example 1500.0 becomes 1500;
				// a stored value of any other type makes the unbox throw InvalidCastException.
				int unlockPrice = (int)((double)(globalSettingsQuery[key]));
				levelDetails.mUnlockPrice = unlockPrice;
			}
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Debug keys act only while this is the active controller.
		if(mCore.currentController != this)
		{
			return;
		}
		
		if(Input.GetKeyDown(KeyCode.Alpha2))
		{
			Debug.Log("Force Level 2 Unlocked!");
			// Keys 2 and 3 unlock the second and third entries in LevelStats only; the button
			// sprites change at the next refresh.
			LevelStats.instance.unlockLevel(mLevelDetailsList[1].mLevelName);
		}
		
		if(Input.GetKeyDown(KeyCode.Alpha3))
		{
			Debug.Log("Force Level 3 Unlocked!");
			LevelStats.instance.unlockLevel(mLevelDetailsList[2].mLevelName);
		}
		
		if(Input.GetKeyDown(KeyCode.R))
		{
			Debug.Log("Reset LevelStats!");
			// R clears all saved unlocks, then works out the locks again and redraws at once.
			LevelStats.instance.reset();
			checkUnlockStatus();
			
			refreshButton();
		}
	}
	
	private void fillInLevelDetails()
	{
		// Default levels, each unlocked by 25000 distance traveled.
		mLevelDetailsList.Add(new LevelDetails("DestroyedTown", "LevelDestroyedTown", "destroyed town", "destroyed town_L", 25000));
		mLevelDetailsList.Add(new LevelDetails("AbandonedSchool", "LevelAbandonedSchool", "abandoned school", "abandoned school_L", 25000));
		mLevelDetailsList.Add(new LevelDetails("DestroyedCity", "LevelDestroyedCity", "destroyed city", "destroyed city_L", 25000));
	}
	
	private void onChangeLanguage(LanguageManager languageManager)
	{
		// Indexes both lists by the same position; setupLevelButton builds one button per entry,
		// in order.
		for(int a = 0; a < mLevelDetailsList.Count; a++)
		{
			mLevelButtonList[a].setText(languageManager.GetTextValue(mLevelDetailsList[a].mDisplayName));
		}
	}
	
	/// <summary>
	/// Copies each entry's current lock flag to its button and sprite without working the flag out
	/// again; call checkUnlockStatus first for fresh values.
	/// </summary>
	private void refreshButton()
	{
		for(int a = 0; a < mLevelButtonList.Count; a++)
		{
			mLevelButtonList[a].setLocked(mLevelDetailsList[a].mIsLevelLocked);
			
			if(mLevelDetailsList[a].mIsLevelLocked)
			{
				mLevelButtonList[a].setSpriteByName(mLevelDetailsList[a].mLevelSpriteNameLock);
			}
			else
			{
				mLevelButtonList[a].setSpriteByName(mLevelDetailsList[a].mLevelSpriteName);
			}
		}
	}
	
	private void refreshButtonLoginStatus()
	{
		foreach(LevelButton button in mLevelButtonList)
		{
			button.refreshFacebookStatus();
		}
	}
	
	/// <summary>
	/// Without a finished sync, all saved unlocks are cleared; with one, every level whose
	/// achievement is earned is unlocked. Levels are never locked here.
	/// </summary>
	private void checkLevelRelatedAchievementStatus()
	{
		if(!SocialManager.Instance.AchievementManager.AchievementSynced)
		{
			LevelStats.instance.reset();
			return;
		}
		
		for(int a = 0; a < mLevelDetailsList.Count; a++)
		{
			bool earned = mLevelDetailsList[a].checkAchievement();
			
			if(earned)
			{
				LevelStats.instance.unlockLevel(mLevelDetailsList[a].mLevelName);
			}
		}
	}
	
	/// <summary>
	/// For each entry, instantiates a button under the level holder, sets its sprite, text and
	/// event delegates, and adds a fixed-size layout item. Toggle buttons are gathered afterwards
	/// in hierarchy order, and onLevelChanged uses the toggle index as an index into
	/// mLevelDetailsList.
	/// </summary>
	private void setupLevelButton()
	{
		foreach(LevelDetails levelDetails in mLevelDetailsList)
		{
			GameObject newLevelButton = GameObject.Instantiate(mLevelButtonPrefab) as GameObject;
			if(newLevelButton == null)
			{
				Debug.LogError("Prefab not set");
			}

			Transform levelButtonTransform = newLevelButton.transform;
			levelButtonTransform.parent = mLevelHolderTransform;
			levelButtonTransform.localPosition = Vector3.zero;
			LevelButton levelButton = newLevelButton.GetComponent<LevelButton>();
			levelButton.setLocked(levelDetails.mIsLevelLocked);

			if(levelDetails.mIsLevelLocked)
			{
				levelButton.setSpriteByName(levelDetails.mLevelSpriteNameLock);
			}
			else
			{
				levelButton.setSpriteByName(levelDetails.mLevelSpriteName);
			}

			levelButton.setText(LanguageManager.Instance.GetTextValue(levelDetails.mDisplayName));
			levelButton.EvtButtonDown += ButtonDown;
			levelButton.EvtButtonUp += ButtonUp;
			levelButton.EvtFBLoginButtonClicked += FBLoginButtonClicked;

			tk2dUILayoutItem layoutItem = new tk2dUILayoutItem();
			layoutItem.gameObj = newLevelButton;
			layoutItem.layout = levelButton.GetComponent<tk2dUILayout>();
			layoutItem.inLayoutList = true;
			layoutItem.fixedSize = true;
			layoutItem.sizeProportion = 1;

			mButtonHolderContainerSizer.layoutItems.Add(layoutItem);
			mLevelButtonList.Add(levelButton);
		}
		
		mButtonHolderContainerSizer.Refresh();
		
		// true also collects toggle buttons on inactive objects.
		mToggleButtonGroup.AddNewToggleButtons(mLevelHolderTransform.GetComponentsInChildren<tk2dUIToggleButton>(true));
	}
	
	protected override void SetVisible(bool visible)
	{
		mLevelSelectionMenu.SetActive(visible);
		
		showBackButton(visible);
		showTalvirioButton(visible);
	}
	
	public override void OnMenuEnter()
	{
		base.OnMenuEnter();

		// Order matters: lock flags are worked out, then copied to the buttons, and only then read
		// by refreshFacebookStatus.
		checkUnlockStatus();
		refreshButton();
		refreshButtonLoginStatus();
		
		selectLastSelected();
		
		SetVisible(true);
		
		// After the first time, the slides undo OnMenuExit's relative moves: for example, exit
		// moves the holder up 600 and enter moves it down 600. The first time, the panels slide in
		// from those offsets instead.
		if(!mIsFirstTime)
		{
			SlideRelativeTo(mButtonHolderTransform, new Vector2(0, -600), mCore.mSlideInDuration, 0f, mCore.mEaseType);
			SlideRelativeTo(mTitleTransform, new Vector2(0, -600), mCore.mSlideInDuration, 0f, mCore.mEaseType);
			SlideRelativeTo(mStartButtonTransform, new Vector2(0, 250), mCore.mSlideInDuration, 0f, mCore.mEaseType);
		}
		
		else
		{
			mIsFirstTime = false;
						
			SlideRelativeFrom(mButtonHolderTransform, new Vector2(0, 600), mCore.mSlideInDuration, 0f, mCore.mEaseType);
			SlideRelativeFrom(mTitleTransform, new Vector2(0, 600), mCore.mSlideInDuration, 0f, mCore.mEaseType);
			SlideRelativeFrom(mStartButtonTransform, new Vector2(0, -250), mCore.mSlideInDuration, 0f, mCore.mEaseType);
		}
		
		talvirioButtonSlideIn(false);
		backButtonSlideIn(true);
		
		// On return from the store, the saved level is selected again without becoming the
		// fallback, and the panel reopens once the slide-in duration has passed.
		if(mLockedMessageSlideIn)
		{
			setSelectedLevelAccordingIndex(mUnlockSelectedIndex, false);
			
			Invoke("SlideInLockedMessage", mCore.mSlideInDuration);
		}
	}
	
	public override void OnMenuExit()
	{
		base.OnMenuExit();
		
		SlideRelativeTo(mButtonHolderTransform, new Vector2(0, 600), mCore.mSlideInDuration, 0f, mCore.mEaseType);
		SlideRelativeTo(mTitleTransform, new Vector2(0, 600), mCore.mSlideInDuration, 0f, mCore.mEaseType);
		SlideRelativeTo(mStartButtonTransform, new Vector2(0, -250), mCore.mSlideInDuration, 0f, mCore.mEaseType);
		
		talvirioButtonSlideOut(false);
		backButtonSlideOut(true);
	}
	
	/// <summary>
	/// Without a finished sync, LevelStats is reset first. Each level other than DestroyedTown
	/// takes its lock from LevelStats; a locked level whose distance threshold is met is unlocked
	/// and saved. For example, threshold 25000 and total 30000 gives false from
	/// checkLevelLockedStatus, which clears the flag, and unlockLevel saves it.
	/// </summary>
	private void checkUnlockStatus()
	{		
		if(!SocialManager.Instance.AchievementManager.AchievementSynced)
		{
			LevelStats.instance.reset();
		}
		
		for(int a = 0; a < mLevelDetailsList.Count; a++)
		{
			LevelDetails levelDetails = mLevelDetailsList[a];
			if(levelDetails.mLevelName != "DestroyedTown")
			{
				levelDetails.mIsLevelLocked = LevelStats.instance.isLevelLocked(levelDetails.mLevelName);
				
				if(levelDetails.mIsLevelLocked && !levelDetails.checkLevelLockedStatus())
				{
					LevelStats.instance.unlockLevel(levelDetails.mLevelName);
				}
			}
			else
			{
				levelDetails.mIsLevelLocked = false;
			}
		}
	}
	
	private void onLevelChanged(tk2dUIToggleButtonGroup item)
	{
		// While input is disabled (panel open or login running), the toggle is forced back to the
		// current selection.
		if(!isEnabled)
		{
			mToggleButtonGroup.SelectedIndex = mSelectedIndex;
			return;
		}

		// A locked level while logged out: the level's login button shakes and the toggle snaps
		// back, so the selection does not change.
		if(mLevelDetailsList[mToggleButtonGroup.SelectedIndex].mIsLevelLocked && !SocialManager.Instance.IsLoggedIn)
		{
			LevelButton levelButton = item.SelectedToggleButton.GetComponent<LevelButton>();
			
			// Not auto-killed, and driven by time-scale-independent updates so it plays even while
			// time is scaled.
			Sequence sequence = new Sequence(new SequenceParms()
			                                 .AutoKill(false)
			                                 .UpdateType(UpdateType.TimeScaleIndependentUpdate));
			// The first step starts at x -10 and moves to the current position; then it moves to
			// +10, then to 0, so it assumes a local resting x of 0.
			sequence.Append(HOTween.From(levelButton.mFBLoginButton.transform, mShakeDuration1,
			                             new TweenParms()
			                             .Ease(mShakeEaseType)
			                             .Prop("localPosition", new Vector3(-10, 0, 0))
			                             .UpdateType(UpdateType.TimeScaleIndependentUpdate)
			                             )
			                );
			sequence.Append(HOTween.To(levelButton.mFBLoginButton.transform, mShakeDuration2,
			                           new TweenParms()
			                           .Ease(mShakeEaseType)
			                           .Prop("localPosition", new Vector3(10, 0, 0))
			                           .UpdateType(UpdateType.TimeScaleIndependentUpdate)
			                           )
			                );
			sequence.Append(HOTween.To(levelButton.mFBLoginButton.transform, mShakeDuration3,
			                           new TweenParms()
			                           .Ease(mShakeEaseType)
			                           .Prop("localPosition", new Vector3(0, 0, 0))
			                           .UpdateType(UpdateType.TimeScaleIndependentUpdate)
			                           )
			                ); 
			
			sequence.Play();
			
			mToggleButtonGroup.SelectedIndex = mSelectedIndex;
		}
		else
		{
			mSelectedIndex = item.SelectedIndex;
			
			bool updatePreviousSelected = true;
			
			mCore.mAudioController.PlayButtonSFX();
			
			// A locked level fills the message with the threshold as {0} and the price as {1},
			// opens the panel, and does not become the fallback selection.
			if(mLevelDetailsList[mSelectedIndex].mIsLevelLocked)
			{
				updatePreviousSelected = false;
				
				int unlockPrice = mDebugPrice ? 0 : mLevelDetailsList[mSelectedIndex].mUnlockPrice;
				mLevelLockedMessage.text = string.Format(LanguageManager.Instance.GetTextValue(mLevelLockedMessageKey), 
				                                         mLevelDetailsList[mSelectedIndex].mUnlockedDistanceThreshold, 
				                                         unlockPrice);
				
				SlideInLockedMessage();
			}
			
			setSelectedLevelAccordingIndex(mSelectedIndex, updatePreviousSelected);
		}
	}
		
	private void onStartButtonClicked(tk2dUIItem item)
	{
		coreController.StartButtonClicked(item);
	}
	
	/// <summary>
	/// Out-of-range indices fall back to 0; for example, 5 with three levels selects index 0. It
	/// stores the level name globally and parents the overlay to the button so the overlay follows
	/// it.
	/// </summary>
	private void setSelectedLevelAccordingIndex(int index, bool updatePreviousSelected = true)
	{
		if(index < 0 || index >= mLevelDetailsList.Count)
		{
			index = 0;
		}
		
		if(updatePreviousSelected)
		{
			mPreviousSelectedIndex = index;
		}
		
		GlobalSettings.instance.mLevelSelected = mLevelDetailsList[index].mLevelName;
		mSelectedOverlay.parent = mLevelButtonList[index].transform;
		mSelectedOverlay.localPosition = Vector3.zero;
		mSelectedOverlay.localScale = Vector3.one;
		mSelectedIndex = index;
		
		mToggleButtonGroup.SelectedIndex = index;
	}
	
	public void backToPreviousSelectedLevel()
	{
		setSelectedLevelAccordingIndex(mPreviousSelectedIndex);
	}
	
	private void unlockShowGoToStoreButton()
	{
		mGoToStoreButton.SetActive(true);
		mUnlockButton.SetActive(false);
	}
	
	private void unlockShowUnlockButton()
	{
		mGoToStoreButton.SetActive(false);
		mUnlockButton.SetActive(true);
	}
	
	/// <summary>
	/// Disables input, slides the panel to y 0, shows the coin indicator, and offers the unlock
	/// button only if coins cover the price; for example, 1000 coins against 1500 shows the store
	/// button.
	/// </summary>
	public void SlideInLockedMessage()
	{
		mIsEnabled = false;
		
		mLockedMessage.SetActive(true);
		SlideTo(mLockedMessage.transform, new Vector2(0, 0),
		        mCore.mSlideInDuration, 0f, mCore.mEaseType);
		
		coreController.showBottomRightCoinIndicator(true);
		coreController.slideInBottomRightCoinIndicator();
		
		mLockedMessageSlideIn = true;
		
		if(PlayerManager.instance.coin < (mDebugPrice ? 0 : mLevelDetailsList[mSelectedIndex].mUnlockPrice))
		{
			unlockShowGoToStoreButton();
		}
		else
		{
			unlockShowUnlockButton();
		}
	}
	
	/// <summary>
	/// Unlike the shake, this slide uses normal Update timing. A level that is still locked falls
	/// back to the previous selection.
	/// </summary>
	public void SlideOutLockedMessage(TweenDelegate.TweenCallback endTweenCallback = null)
	{
		HotweenHelper.SlideTo(mLockedMessage.transform, new Vector2(0, mLockedMessageOffset),
		                      mCore.mSlideInDuration, 0f, mCore.mEaseType, endTweenCallback, UpdateType.Update);
		
		coreController.slideOutBottomRightCoinIndicator();
		
		if(mLevelDetailsList[mSelectedIndex].mIsLevelLocked)
		{			
			backToPreviousSelectedLevel();
		}
		else
		{
			mToggleButtonGroup.SelectedIndex = mSelectedIndex;
		}
	}
	
	/// <summary>
	/// Runs only as the slide-out's end callback, so input stays disabled until the panel is fully
	/// hidden.
	/// </summary>
	private void endSlideOutLockedMessage()
	{
		mIsEnabled = true;
		
		mLockedMessageSlideIn= false;
		mLockedMessage.SetActive(false);
		coreController.showBottomRightCoinIndicator(false);
	}
	
	private void onLevelLockedMessageBackClicked()
	{
		SlideOutLockedMessage(endSlideOutLockedMessage);
	}
	
	/// <summary>
	/// Checks LevelStats, then coins, before taking the price and saving the unlock. Setting the
	/// fallback to this level and clearing its flag makes SlideOutLockedMessage keep it selected.
	/// </summary>
	private void onLevelUnlockClicked()
	{
		if(!LevelStats.instance.isLevelLocked(mLevelDetailsList[mSelectedIndex].mLevelName))
		{
			return;
		}
		
		if(PlayerManager.instance.coin < (mDebugPrice ? 0 : mLevelDetailsList[mSelectedIndex].mUnlockPrice))
		{
			Debug.Log("Coin not enough! - " + (mDebugPrice ? 0 : mLevelDetailsList[mSelectedIndex].mUnlockPrice) + "/" + PlayerManager.instance.coin);
			return;
		}
		
		Debug.Log(mLevelDetailsList[mSelectedIndex].mLevelName + " Unlocked!");
		
		PlayerManager.instance.minusCoin(mDebugPrice ? 0 : mLevelDetailsList[mSelectedIndex].mUnlockPrice);
		
		mLevelDetailsList[mSelectedIndex].mIsLevelLocked = false;
		LevelStats.instance.unlockLevel(mLevelDetailsList[mSelectedIndex].mLevelName);
		
		mPreviousSelectedIndex = mSelectedIndex;
		
		refreshButton();
		
		SlideOutLockedMessage(endSlideOutLockedMessage);
	}
	
	/// <summary>
	/// The callback leaves mLockedMessageSlideIn true and skips endSlideOutLockedMessage, so
	/// mIsEnabled stays false until the reopened panel is closed after returning.
	/// </summary>
	private void onLevelLockedGoToStoreClicked()
	{
		mUnlockSelectedIndex = mSelectedIndex;
		
		SlideOutLockedMessage(delegate{
			mLockedMessageSlideIn= true;
			mLockedMessage.SetActive(false);
			coreController.showBottomRightCoinIndicator(false);
			coreController.ChangeController(mStoreController);
		});
	}
	
	#region LockedMsg Button Event Handler
	public void LockedMsgButtonDown(tk2dUIItem item)
	{
		// Presses are forwarded only while the locked panel is shown.
		if(!mLockedMessageSlideIn)
		{
			return;
		}
		
		buttonDownImp(item);
	}
	
	public void LockedMsgButtonUp(tk2dUIItem item)
	{
		if(!mLockedMessageSlideIn)
		{
			return;
		}
		
		buttonUpImp(item);
	}
	#endregion
	
	public IEnumerator FBLoginButtonClicked(tk2dUIItem item)
	{
		// mIsEnabled also guards against a second login while one is running.
		if(!mIsEnabled)
		{
			yield break;
		}
		
		mIsEnabled = false;
		
		ProgressHandler.instance.showProgress(true);
		
		FBRequestResult result = new FBRequestResult();
		
		yield return StartCoroutine(SocialManager.Instance.Login(result));
		
		ProgressHandler.instance.hideProgress();
		
		mIsEnabled = true;
		
		if(result.Success)
		{
			FBUser user = SocialManager.Instance.FBManager.FBUser;
			Debug.Log("Welcome " + user.Name);
			
			yield return StartCoroutine(waitForAchievementSync());
		}
		else
		{
			Debug.Log("Login FAILED!");
			yield break;
		}

	}
	
	/// <summary>
	/// Polls every fixed update, with no timeout, until the achievements sync. The login buttons
	/// are refreshed first, since being logged in hides them whatever the lock; then achievement
	/// unlocks, lock flags and sprites are brought up to date.
	/// </summary>
	private IEnumerator waitForAchievementSync()
	{
		ProgressHandler.instance.showProgress(true);

		while(!SocialManager.Instance.AchievementManager.AchievementSynced)
		{
			yield return new WaitForFixedUpdate();
		}
				
		refreshButtonLoginStatus();
		checkLevelRelatedAchievementStatus();
		checkUnlockStatus();
		refreshButton();
		
		ProgressHandler.instance.hideProgress();
	}
	
	/// <summary>
	/// Serialized per-level data: names, sprites, distance threshold, price and achievement id.
	/// </summary>
	[Serializable]
	public class LevelDetails
	{
		public string mLevelName;
		public string mDisplayName;
		public string mLevelSpriteName;
		public string mLevelSpriteNameLock;
		/// <summary>
		/// Starts locked and is hidden from the inspector; checkUnlockStatus sets it each time the
		/// menu is entered.
		/// </summary>
		[HideInInspector]
		public bool mIsLevelLocked = true;
		public int mUnlockedDistanceThreshold = 25000;
		public int mUnlockPrice;
		public string mAchievementID;
		
		public LevelDetails(string name, 
		                    string displayName = "",
		                    string spriteName = "", 
		                    string spriteNameLock = "", 
		                    int unlockedDistanceThreshold = 25000)
		{
			mLevelName = name;
			mDisplayName = displayName;
			mUnlockedDistanceThreshold = unlockedDistanceThreshold;
			
			// Only an empty string falls back, not null. For example, LevelDetails("Foo") gets
			// sprites "Foo" and "Foo_L".
			if(spriteName == string.Empty)
			{
				mLevelSpriteName = mLevelName;
			}
			else
			{
				mLevelSpriteName = spriteName;
			}
			
			if(spriteNameLock == string.Empty)
			{
				mLevelSpriteNameLock = mLevelSpriteName + "_L";
			}
			else
			{
				mLevelSpriteNameLock = spriteNameLock;
			}
		}
		
		public bool checkLevelLockedStatus()
		{
			// Also stores the result in mIsLevelLocked; for example, 24999 traveled against 25000
			// stays locked.
			mIsLevelLocked = GlobalStats.instance.mTotalDistanceTraveled < mUnlockedDistanceThreshold;
			
			return mIsLevelLocked;
		}
		
		/// <summary>
		/// The first achievement with a matching id decides the result; no match gives false. The
		/// constructor never sets mAchievementID, so it comes only from serialized data.
		/// </summary>
		public bool checkAchievement()
		{
			List<AchievementData> achievementList = SocialManager.Instance.AchievementList;
			
			for(int a = 0; a < achievementList.Count; a++)
			{
				if(achievementList[a].mId == mAchievementID)
				{
					if(achievementList[a].mEarned)
					{
						return true;
					}
					else
					{
						break;
					}
				}
			}
			
			return false;
		}
	}
}
