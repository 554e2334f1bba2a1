/*
 * Menu screen that shows daily and weekly challenges from SocialManager when the player is logged
 * in, and a login button otherwise. updateUI picks the state; when challenges are ready,
 * updateChallenge fills data lists from SocialManager and then rebuilds the item views, which are
 * taken from and returned to per-type stacks instead of being destroyed. A two-tab toggle slides
 * the daily and weekly panels sideways, while entry and exit slide the whole layout vertically
 * through the base class helpers, with the back button tween ending each transition. LateUpdate
 * shows the countdown to the next reset while this screen is current and re-enables input after a
 * tab switch.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Social;
using Social.Challenge;

public class ChallengeController : BaseController 
{
	/// <summary>
	/// One of the five daily slots, filled by fillInChallengeItemData and handed to
	/// DailyChallengeItem.setData.
	/// </summary>
	[Serializable]
	public class DailyChallengeItemData
	{
		public bool mIsQuestionMark = false;
		public bool mIsCompleted = false;
		public int mDay = 1;
		public string mRewardSpriteName = "gold coin";
		public int mRewardAmount = 250;
	}
	
	/// <summary>
	/// One weekly challenge; mProgress and mMax take the challenge's current and target values.
	/// </summary>
	[Serializable]
	public class WeeklyChallengeItemData
	{
		public RewardType mRewardType;
		public float mProgress;
		public string mRewardSpriteName = string.Empty;
		public int mRewardAmount = 5000;
		public string mChallengeTitle = string.Empty;
		public float mMax = 25000.0f;
	}
	
	public GameObject mChallengeMenu; // Challenge Menu Object

	public Transform mSelectedOverlay;
	
	public Transform mButtonHolderTransform;

	public Transform mTitleTransform;

	public GameObject mDailyChallengeContentGO;
	
	public GameObject mWeeklyChallengeContentGO;

	public GameObject mDailyChallengeItemPrefab;
	
	public GameObject mWeeklyChallengeItemPrefab;
	
	public List<ChallengeController.DailyChallengeItemData> mDailyChallengeItemDataList = new List<ChallengeController.DailyChallengeItemData>();

	/// <summary>
	/// Spacing and column/row counts of the weekly grid: with (380, -130) and (2, 2), item 3 sits
	/// at column 1, row 1, i.e. (380, -130).
	/// </summary>
	public Vector2 mWeeklyItemOffset = new Vector2(380.0f, -130.0f);
	public Vector2 mWeeklyItemMax = new Vector2(2.0f,2.0f); // x and y mode.

	public List<ChallengeController.WeeklyChallengeItemData> mWeeklyChallengeItemDataList = new List<ChallengeController.WeeklyChallengeItemData>();

	public tk2dUIToggleButtonGroup mDailyChallengeToggleButtonGroup;

	public tk2dUILayoutContainerSizer mDailyContainerSizer;
	
	public Transform mDailySelectedOverlay;
	
	public Transform mDailyChallengeItemHolder;

	public Transform mWeeklyChallengeItemHolder;

	public GameObject mFBButton;

	public tk2dSlicedSprite mFBButtonImage;
	
	public List<DailyChallengeItem> mDailyItemList = new List<DailyChallengeItem>();
	
	public List<WeeklyChallengeItem> mWeeklyItemList = new List<WeeklyChallengeItem>();

	/// <summary>
	/// Indexed by the reward type cast to int, so only types 0 and 1 have a sprite name.
	/// </summary>
	public string[] mRewardSpriteName = new string[]{
			"gold coin",
			"gem",
	};

	public float mChallengeUpdateTimedOut = 30.0f;
	
	/// <summary>
	/// Item views are hidden and pushed here instead of being destroyed; the getters pop from these
	/// before instantiating.
	/// </summary>
	Stack<DailyChallengeItem> mDailyChallengeItemCache = new Stack<DailyChallengeItem>();
	Stack<WeeklyChallengeItem> mWeeklyChallengeItemCache = new Stack<WeeklyChallengeItem>();

	private int mSelectedIndex = 0;
	/// <summary>
	/// Set after a tab switch so LateUpdate can turn input back on.
	/// </summary>
	private bool mReadyToEnable = false;
	private float mTime = 0.0f;

	public tk2dTextMesh mDailyChallengeTextMesh;
	public tk2dTextMesh mNextChallengeTextMesh;

	
	protected override void Awake()
	{
		base.Awake();
		
		// Set Transition Callback
		TransitionDidFinishCallback += new TransitionDidFinishDelegate(coreController.TransitionDidFinish);
		
		// Set Visual 
		mWeeklyChallengeContentGO.transform.localPosition = new Vector3(1000.0f, 0.0f);
		// Both panels stay active and tabs switch by sliding; weekly starts 1000 units right to
		// match the 1000-unit tab slides, and updateUI later hides the panels when nothing can be
		// shown.
		mDailyChallengeContentGO.SetActive(true);
		mWeeklyChallengeContentGO.SetActive(true);
		SetVisible(false);
	}
	
	protected override void onLanguageChanged(LanguageManager languageManager)
	{
		base.onLanguageChanged(languageManager);
		
		// Rebuilds every challenge item when the language changes.
		updateChallenge();
	}

	void LateUpdate()
	{
		if(mReadyToEnable)
		{
			// Dividing by 0.5 makes mTime reach 1 about half a second after a tab switch; this
			// runs before the current-screen check, so it finishes even after leaving.
			mTime += (Time.deltaTime / 0.5f);
			if(mTime >= 1.0f)
			{
				mIsEnabled = true;
				mReadyToEnable = false;
				mTime = 0.0f;
			}
		}

		// The countdown and debug keys below run only while this screen is current.
		if(mCore.currentController != this) return;

		DateTime today 				= DateTime.Now;
		// Reset is at 06:00 local time. At 22:30 today's 06:00 has passed, so the target is
		// tomorrow 06:00 and the text shows 7, 30, 0; at 04:15 it shows 1, 45, 0. Subtracting
		// ticks gives a DateTime whose hour, minute and second hold the remaining span.
		DateTime nextReset 			= DateTime.Now.Date.AddHours(6.0d);
		if(today > nextReset) nextReset = nextReset.AddDays(1.0d);
		DateTime remainingTime		= nextReset.AddTicks(-today.Ticks);
		string 	 strRemainTime 		= string.Format(LanguageManager.Instance.GetTextValue("ChallengeNextChallengeMsg"), remainingTime.Hour, remainingTime.Minute, remainingTime.Second);
		mNextChallengeTextMesh.text = strRemainTime;

		SocialManager socMan = SocialManager.Instance;
		if(socMan != null && socMan.IsLoggedIn)
		{	
			// While logged in, R and T advance the challenge day (T passing true), C completes
			// today's daily challenge and V the weekly ones, each followed by a rebuild.
			if(Input.GetKeyDown(KeyCode.R))
			{
				Debug.Log("Force Next Day");
				socMan.forceNextDay();
				updateChallenge();
			}
			if(Input.GetKeyDown(KeyCode.T))
			{
				Debug.Log("Force Next Day (Sunday)");
				socMan.forceNextDay(true);
				updateChallenge();
			}
			if(Input.GetKeyDown(KeyCode.C))
			{
				Debug.Log("Force Complete Today's Daily Challenge");
				socMan.forceDailyComplete();
				updateChallenge();
			}
			if(Input.GetKeyDown(KeyCode.V))
			{
				Debug.Log("Force Complete All Weekly's Daily Challenge");
				socMan.forceWeeklyComplete();
				updateChallenge();
			}
		}
	}
	
	/// <summary>
	/// Measures the message formatted with zeros and moves the text left by half its estimated
	/// width; this runs once per entry, so the position does not follow the live countdown digits.
	/// </summary>
	private void adjustNextChallengeTextPosition()
	{
		// Force re-position the text
		string str 					= string.Format(LanguageManager.Instance.GetTextValue("ChallengeNextChallengeMsg"), 0, 0, 0);
		mNextChallengeTextMesh.text = str;
		
		Bounds bounds 					= mNextChallengeTextMesh.GetEstimatedMeshBoundsForString(str);
		Vector3 nextChallengeTextPos	= mNextChallengeTextMesh.transform.localPosition;
		nextChallengeTextPos.x 			= -bounds.extents.x;
		mNextChallengeTextMesh.transform.localPosition = nextChallengeTextPos;
	}

	protected override void SetVisible(bool visible)
	{
		mChallengeMenu.SetActive(visible);
		showBackButton(visible);
	}
	
	/// <summary>
	/// The menu is shown and refreshed before the slides start. The first entry drops elements in
	/// from 600 above their scene positions; later entries undo the +600 left by OnMenuExit with a
	/// -600 slide. Only the back button tween passes true, so its completion ends the transition.
	/// </summary>
	public override void OnMenuEnter()
	{
		base.OnMenuEnter();
		
		SetVisible(true);
		
		adjustNextChallengeTextPosition();

		updateUI();
		
		if(!mIsFirstTime)
		{
			SlideRelativeTo(mButtonHolderTransform, new Vector2(0.0f, -600.0f), mCore.mSlideInDuration, 0.0f, mCore.mEaseType, false);
			SlideRelativeTo(mDailyChallengeContentGO.transform, new Vector2(0.0f, -600.0f), mCore.mSlideInDuration, 0.0f, mCore.mEaseType, false);
			SlideRelativeTo(mWeeklyChallengeContentGO.transform, new Vector2(0.0f, -600.0f), mCore.mSlideInDuration, 0.0f, mCore.mEaseType, false);
			SlideRelativeTo(mFBButton.transform, new Vector2(0.0f, -600.0f), mCore.mSlideInDuration, 0.0f, mCore.mEaseType, false);
			SlideRelativeTo(mTitleTransform, new Vector2(0.0f, -600.0f), mCore.mSlideInDuration, 0.0f, mCore.mEaseType, false);
		}
		else
		{
			mIsFirstTime = false;
			SlideRelativeFrom(mButtonHolderTransform, new Vector2(0.0f, 600.0f), mCore.mSlideInDuration, 0.0f, mCore.mEaseType, false);
			SlideRelativeFrom(mDailyChallengeContentGO.transform, new Vector2(0.0f, 600.0f), mCore.mSlideInDuration, 0.0f, mCore.mEaseType, false);
			SlideRelativeFrom(mWeeklyChallengeContentGO.transform, new Vector2(0.0f, 600.0f), mCore.mSlideInDuration, 0.0f, mCore.mEaseType, false);
			SlideRelativeFrom(mFBButton.transform, new Vector2(0.0f, 600.0f), mCore.mSlideInDuration, 0.0f, mCore.mEaseType, false);
			SlideRelativeFrom(mTitleTransform, new Vector2(0.0f, 600.0f), mCore.mSlideInDuration, 0.0f, mCore.mEaseType, false);
		}

		backButtonSlideIn(true);
	}
	
	public override void OnMenuExit()
	{
		base.OnMenuExit();
		
		// Content moves up 600 using mSlideInDuration; the back button slide-out is the tween
		// whose completion hides the menu through TweenDidFinish.
		SlideRelativeTo(mButtonHolderTransform, new Vector2(0.0f, 600.0f), mCore.mSlideInDuration, 0.0f, mCore.mEaseType, false);
		SlideRelativeTo(mDailyChallengeContentGO.transform, new Vector2(0.0f, 600.0f), mCore.mSlideInDuration, 0.0f, mCore.mEaseType, false);
		SlideRelativeTo(mWeeklyChallengeContentGO.transform, new Vector2(0.0f, 600.0f), mCore.mSlideInDuration, 0.0f, mCore.mEaseType, false);
		SlideRelativeTo(mFBButton.transform, new Vector2(0.0f, 600.0f), mCore.mSlideInDuration, 0.0f, mCore.mEaseType, false);
		SlideRelativeTo(mTitleTransform, new Vector2(0.0f, 600.0f), mCore.mSlideInDuration, 0.0f, mCore.mEaseType, false);

		backButtonSlideOut(true);
	}
	
	/// <summary>
	/// Blocks input and shows progress while SocialManager refreshes challenges, then re-runs
	/// updateUI, which shows content only if the server check is now marked finished.
	/// </summary>
	public IEnumerator checkServer()
	{
		mIsEnabled = false;

		ProgressHandler.instance.showProgress(true);
		yield return StartCoroutine(SocialManager.Instance.updateChallenge());
		
		ProgressHandler.instance.hideProgress();
		mIsEnabled = true;

		updateUI();
	}
	
	/// <summary>
	/// Four cases: logged out shows only the login button; logged in with the check done shows both
	/// panels and rebuilds items; a check already running hides everything including the login
	/// button; otherwise checkServer is started while the content stays hidden.
	/// </summary>
	private void updateUI()
	{
		if(SocialManager.Instance.IsLoggedIn)
		{
			if(!SocialManager.Instance.finishedCheckedServer)
			{
				if(SocialManager.Instance.isChallengeManagerCheckingServer)
				{
					Debug.Log("ChallengeManager server not complete");
					mFBButton.SetActive(false);
					mDailyChallengeContentGO.SetActive(false);
					mWeeklyChallengeContentGO.SetActive(false);
					mButtonHolderTransform.gameObject.SetActive(false);
				}
				else
				{
					Debug.Log("ChallengeManager: Check server for challenge");
					mDailyChallengeContentGO.SetActive(false);
					mWeeklyChallengeContentGO.SetActive(false);
					mButtonHolderTransform.gameObject.SetActive(false);
					StartCoroutine(checkServer());
				}
			}
			else
			{
				mFBButton.SetActive(false);
				mDailyChallengeContentGO.SetActive(true);
				mWeeklyChallengeContentGO.SetActive(true);
				mButtonHolderTransform.gameObject.SetActive(true);
				updateChallenge();
			}
		}
		else
		{
			// The sprite name carries the current language so the button image matches it.
			mFBButtonImage.SetSprite("login to facebook button_" + LanguageManager.Instance.language);
			mFBButton.SetActive(true);
			mDailyChallengeContentGO.SetActive(false);
			mWeeklyChallengeContentGO.SetActive(false);
			mButtonHolderTransform.gameObject.SetActive(false);
		}
	}
	
	private void updateChallenge()
	{
		// The data lists must be filled before the views are rebuilt from them.
		fillInChallengeItemData();

		setupDailyChallengeItem();
		setupWeeklyChallengeItem();
	}

	/// <summary>
	/// Refreshes the existing views and the daily title without rebuilding them.
	/// </summary>
	private void refreshChallengeItem()
	{
		refreshDailyChallengeTitle();
		foreach(DailyChallengeItem dailyItem in mDailyItemList)
		{
			dailyItem.refresh();
		}
		foreach(WeeklyChallengeItem weeklyItem in mWeeklyItemList)
		{
			weeklyItem.refresh();
		}
	}
	
	private void switchToDailyChallenge()
	{
		// Both panels move together by 1000 units, right for daily and left for weekly; from the
		// start state one switch to weekly puts weekly at 0 and daily at -1000.
		SlideRelativeTo(mDailyChallengeContentGO.transform, new Vector2(1000.0f, 0.0f), mCore.mSlideInDuration, 0.0f, mCore.mEaseType, false);
		SlideRelativeTo(mWeeklyChallengeContentGO.transform, new Vector2(1000.0f, 0.0f), mCore.mSlideInDuration, 0.0f, mCore.mEaseType, false);
	}
	
	private void switchToWeeklyChallenge()
	{
		SlideRelativeTo(mDailyChallengeContentGO.transform, new Vector2(-1000.0f, 0.0f), mCore.mSlideInDuration, 0.0f, mCore.mEaseType, false);
		SlideRelativeTo(mWeeklyChallengeContentGO.transform, new Vector2(-1000.0f, 0.0f), mCore.mSlideInDuration, 0.0f, mCore.mEaseType, false);
	}

	void refreshDailyChallengeTitle()
	{
		List<ChallengeData> dailyChallengeList = SocialManager.Instance.dailyChallengeList;
		
		// With no daily challenge the title keeps its previous text.
		if(dailyChallengeList.Count == 0) return;

		mDailyChallengeTextMesh.text = dailyChallengeList[0].description;
	}
	
	/// <summary>
	/// Rebuilds both data lists from scratch. With no daily challenge it returns before the weekly
	/// part, so both lists stay empty and no items are shown.
	/// </summary>
	void fillInChallengeItemData()
	{
		SocialManager socialManager = SocialManager.Instance;
		mDailyChallengeItemDataList.Clear();
		mWeeklyChallengeItemDataList.Clear();
		
		refreshDailyChallengeTitle();
		
		// Daily Challenge
		List<ChallengeData> dailyChallengeList = socialManager.dailyChallengeList;
		
		if(dailyChallengeList.Count == 0) return;
		
		for(int i=0; i<5; i++)
		{
			ChallengeController.DailyChallengeItemData itemData = new ChallengeController.DailyChallengeItemData();
			// challengeDay modulo 5 is today's slot. For challengeDay 7 the slot is 2: slots 0 and
			// 1 are completed, slot 2 takes the first daily challenge's completion, slots 3 and 4
			// are open, and the fifth slot shows a question mark unless it is today's.
			int day = socialManager.challengeDay % 5;
			if(i < day)
			{
				itemData.mIsCompleted = true;
			}
			else if(i == day)
			{
				itemData.mIsCompleted = dailyChallengeList[0].isComplete();
			}
			itemData.mDay = (i+1);
			// Rewards are looked up by the 1-based day.
			Reward reward = socialManager.getRewardForDay(itemData.mDay);
			itemData.mRewardSpriteName = mRewardSpriteName[(int)reward.mType];
			itemData.mRewardAmount = reward.mAmount;
			itemData.mIsQuestionMark = (i == 4) && i != day;
			mDailyChallengeItemDataList.Add(itemData);
		}
		
		// Weekly Challenge
		List<ChallengeData> weeklyChallengeList = socialManager.weeklyChallengeList;
		
		foreach(ChallengeData challenge in weeklyChallengeList)
		{
			ChallengeController.WeeklyChallengeItemData itemData = new ChallengeController.WeeklyChallengeItemData();
			itemData.mChallengeTitle = challenge.description;
			itemData.mRewardSpriteName = mRewardSpriteName[(int)challenge.mReward.mType];
            itemData.mRewardType = challenge.mReward.mType;
			itemData.mRewardAmount = challenge.mReward.mAmount;
			itemData.mProgress = challenge.mCurrentValue;
			itemData.mMax = challenge.mTargetValue;
			mWeeklyChallengeItemDataList.Add(itemData);
		}
	}
	
	DailyChallengeItem getDailyChallengeItem()
	{
		DailyChallengeItem item = null;
		
		// A pooled view is reused when one exists; a new one is parented to the holder at its
		// origin.
		if(mDailyChallengeItemCache.Count > 0)
		{
			item = mDailyChallengeItemCache.Pop();
			item.gameObject.SetActive(true);
			return item;
		}
		
		GameObject go = GameObject.Instantiate(mDailyChallengeItemPrefab) as GameObject;
		Transform trans = go.transform;
		trans.parent = mDailyChallengeItemHolder;
		trans.localPosition = Vector3.zero;
		
		item = go.GetComponent<DailyChallengeItem>();
		
		return item;
	}
	
	void returnDailyChallengeItem(DailyChallengeItem dailyChallengeItem)
	{
		// The view is only hidden and pooled, so it keeps its parent.
		dailyChallengeItem.gameObject.SetActive(false);
		mDailyChallengeItemCache.Push(dailyChallengeItem);
	}
	
	WeeklyChallengeItem getWeeklyChallengeItem()
	{
		WeeklyChallengeItem item = null;
		
		if(mWeeklyChallengeItemCache.Count > 0)
		{
			item = mWeeklyChallengeItemCache.Pop();
			item.gameObject.SetActive(true);
			return item;
		}
		
		GameObject go = GameObject.Instantiate(mWeeklyChallengeItemPrefab) as GameObject;
		Transform trans = go.transform;
		trans.parent = mWeeklyChallengeItemHolder;
		trans.localPosition = Vector3.zero;
		
		item = go.GetComponent<WeeklyChallengeItem>();
		
		return item;
	}
	
	void returnWeeklyChallengeItem(WeeklyChallengeItem weeklyChallengeItem)
	{
		weeklyChallengeItem.gameObject.SetActive(false);
		mWeeklyChallengeItemCache.Push(weeklyChallengeItem);
	}
	
	/// <summary>
	/// Pools all current views, then rebuilds the sizer's layout list in data order so it lays out
	/// only the new items; each view needs a tk2dUILayout component for its entry.
	/// </summary>
	void setupDailyChallengeItem()
	{
		foreach(DailyChallengeItem dailyItem in mDailyItemList)
		{
			returnDailyChallengeItem(dailyItem);
		}
		
		mDailyItemList.Clear();
		mDailyContainerSizer.layoutItems.Clear();
		
		foreach(ChallengeController.DailyChallengeItemData itemData in mDailyChallengeItemDataList)
		{
			DailyChallengeItem dailyItem = getDailyChallengeItem();
			dailyItem.setData(itemData);
			
			tk2dUILayoutItem uiKitContainerItem 	= new tk2dUILayoutItem();	
 			uiKitContainerItem.gameObj 				= dailyItem.gameObject;
 			uiKitContainerItem.layout 				= dailyItem.GetComponent<tk2dUILayout>(); // depend on the type of object. The object needs tk2dUILayout inherited component.
 			uiKitContainerItem.inLayoutList 		= true;
 			uiKitContainerItem.fixedSize 			= true;
 			uiKitContainerItem.sizeProportion 		= 1.0f;
 			mDailyContainerSizer.layoutItems.Add(uiKitContainerItem);
			
			mDailyItemList.Add(dailyItem);
		}
		
		mDailyContainerSizer.Refresh();
	
		// GetComponentsInChildren without includeInactive skips the pooled, inactive items, so
		// only the shown toggles are gathered.
		tk2dUIToggleButton[] toggleButtons = mDailyChallengeItemHolder.GetComponentsInChildren<tk2dUIToggleButton>();
		mDailyChallengeToggleButtonGroup.AddNewToggleButtons(toggleButtons);
		
		// The data list holds five items or none, so any slot from 0 to 4 has an item here.
		if(mDailyItemList.Count > 0)
		{
			int day = SocialManager.Instance.challengeDay % 5;
			setDailyChallengeOverlayToIndex(day);
		}
	}
	
	void setDailyChallengeOverlayToIndex(int index)
	{
		// Parenting the highlight and resetting its local position and scale makes it sit on and
		// follow that item.
		mDailySelectedOverlay.parent = mDailyItemList[index].transform;
		mDailySelectedOverlay.localPosition = Vector3.zero;
		mDailySelectedOverlay.localScale = Vector3.one;
	}
	
	private void setupWeeklyChallengeItem()
	{
		foreach(WeeklyChallengeItem weeklyItem in mWeeklyItemList)
		{
			returnWeeklyChallengeItem(weeklyItem);
		}
		
		mWeeklyItemList.Clear();
		
		foreach(ChallengeController.WeeklyChallengeItemData itemData in mWeeklyChallengeItemDataList)
		{
			WeeklyChallengeItem weeklyItem = getWeeklyChallengeItem();
			weeklyItem.setData(itemData);
			mWeeklyItemList.Add(weeklyItem);
		}
		
		// Views are placed row by row; items beyond mWeeklyItemMax.x times mWeeklyItemMax.y keep
		// their previous positions.
		for(int i=0; i<(int)mWeeklyItemMax.y; i++)
		{
			for(int j=0; j<(int)mWeeklyItemMax.x; j++)
			{
				int index = i*(int)mWeeklyItemMax.x+j;
				if(mWeeklyItemList.Count > index)
				{
					mWeeklyItemList[index].transform.localPosition = new Vector3(j * mWeeklyItemOffset.x, i * mWeeklyItemOffset.y, 0.0f);
				}
			}
		}
	}

	private void onChallengeToggleChanged(tk2dUIToggleButtonGroup item)
	{
		// While input is off the toggle is set back to the last accepted tab; otherwise input is
		// turned off and LateUpdate turns it on again about half a second later.
		if(!isEnabled)
		{
			item.SelectedIndex = mSelectedIndex;
			return;
		}
		
		mIsEnabled = false;
		mReadyToEnable = true;
		
		mCore.mAudioController.PlayButtonSFX();
		
		mSelectedIndex = item.SelectedIndex;
		if(item.SelectedIndex == 0)
		{
			switchToDailyChallenge();
		}
		else
		{
			switchToWeeklyChallenge();
		}
		
		// The tab highlight moves under the selected toggle button.
		mSelectedOverlay.parent = item.SelectedToggleButton.transform;
		mSelectedOverlay.localPosition = Vector3.zero;
		mSelectedOverlay.localScale = Vector3.one;
	}
	
	// Callback for each button
	private void onChallengeButtonClick()
	{
		// Switches the core controller to this screen only while control is enabled.
		if(!coreController.isCurrentControlEnable())
			return;
		
		coreController.ChangeController(this);
	}
	
	/// <summary>
	/// Ignored while input is off. After a successful login it waits in real time, unaffected by
	/// time scale, until the challenge update ends or mChallengeUpdateTimedOut seconds (30 by
	/// default) pass, then refreshes the UI; a failed login leaves the UI as it was.
	/// </summary>
	public IEnumerator FBLoginButtonClicked(tk2dUIItem item)
	{
		if(!mIsEnabled)
		{
			yield break;
		}
		
		mIsEnabled = false;
		ProgressHandler.instance.showProgress(true);
		
		Social.FBWrapper.FBRequestResult result = new Social.FBWrapper.FBRequestResult();
		yield return StartCoroutine(SocialManager.Instance.Login(result));
		
		ProgressHandler.instance.hideProgress();
		mIsEnabled = true;
		
		if(result.Success)
		{
			Social.FBWrapper.FBUser user = SocialManager.Instance.FBManager.FBUser;
			Debug.Log("Welcome " + user.Name);
			
			float startTime = Time.realtimeSinceStartup;
			while(SocialManager.Instance.isUpdatingChallenge)
			{
				if((Time.realtimeSinceStartup - startTime) > mChallengeUpdateTimedOut) break;
				
				yield return null;
			}
			
			updateUI();
		}
		else
		{
			Debug.Log("Login FAILED!");
			yield break;
		}
	}
}
