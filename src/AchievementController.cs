/*
 * Drives a two-tab screen: one tab lists achievement rows built from a loaded collection, with
 * progress from AchievementRuleHandler, and the other lists game statistics read from GlobalStats.
 * Start builds both lists once under their layout sizers. UpdateTabUI then points the scroll area
 * at the active tab's container, sets its content length and calls UpdateUI, which shows either
 * the scroll area or the FB login button. When logged in, earned flags are fetched through
 * SocialManager in a coroutine that calls UpdateUI again when it finishes. OnMenuEnter and
 * OnMenuExit slide the title and background in and out.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Social;
using FBWrapper = Social.FBWrapper;

public class AchievementController : BaseController 
{		
	public tk2dUIItem mNextTabButton;
	public tk2dUIItem mPrevTabButton;
	public tk2dUIItem mFBButton;
	public tk2dSlicedSprite mFBButtonImage;
	
	public tk2dTextMesh mTitle;
	
	public GameObject mBackground;
	
	public GameObject mScrollBar;
	public tk2dUIScrollableArea mScrollArea;
	public tk2dUILayoutContainerSizer mAchievementContainerSizer;
	public tk2dUILayoutContainerSizer mStatsContainerSizer;

	public GameObject mItemPrefab;
	public GameObject mStatPrefab;

	/// <summary>
	/// NextTabButton and PrevTabButton step this enum and wrap around, treating TOTAL as the value
	/// one past the last tab.
	/// </summary>
	private ACHIEVEMENT_TAB mCurrentTab;
	
	/// <summary>
	/// UpdateContentLength multiplies the row count by this gap, so 20 achievements at 100 give a
	/// content length of 2000.
	/// </summary>
	public float mGapBetweenItem = 100.0f;
	public float mStatGapBetweenItem = 100.0f;

	public string mAchievementTitleKey = "AchievementTitle";
	public string mStatTitleKey = "AchievementStatTitle";
	
	private List<AchievementContent> mAchievementList;
	/// <summary>
	/// Stat titles are looked up by this prefix plus the row index, e.g. StatItem_0 through
	/// StatItem_8 for the default count of 9.
	/// </summary>
	public string mStatItemPrefix = "StatItem_";
	/// <summary>
	/// Number of stat rows built. UpdateStatList has text only for indices 0 to 21; any higher
	/// index gets an empty description.
	/// </summary>
	public int mStatItemCount = 9;
	private List<StatContent> mStatList;

	public string mAchievementFileName = "achievement_";

	/// <summary>
	/// deleteAchievement builds the achievement address as this prefix, then the lowercased
	/// underscore-joined title, then the extension.
	/// </summary>
	private string mAchievementURLPrefix = "http://achievements.example/achievements_2/";
	private string mAchievementURLExtension = ".html";
	
	protected override void Awake()
	{
		base.Awake();

		// Starts on the achievement tab with mIsFirstTime set, so the first OnMenuEnter slides in
		// from offscreen rather than relative to a previous exit.
		mCurrentTab = ACHIEVEMENT_TAB.ACHIEVEMENT;

		mIsFirstTime = true;
		
		SetVisible(false);
	}
	
	private void Start()
	{
		// Both lists are built only here. Later methods only update or show the rows these calls
		// create.
		GenerateAchievementList();
		GenerateStatTexts();
		mFBButtonImage.SetSprite("login to facebook button_" + LanguageManager.Instance.language);
	}
	
	protected override void onLanguageChanged(LanguageManager languageManager)
	{
		base.onLanguageChanged(languageManager);
		// Rows are relabelled from SocialManager's achievement list and each stat title is re-read
		// by key; stat values are left as they are.
		RefreshAchievementLabels();
		// Update Stat Texts
		for(int i = 0; i < mStatList.Count; i++)
		{
			mStatList[i].SetTitle(LanguageManager.Instance.GetTextValue(mStatItemPrefix + i));	
		}
	}
	
	#region DEBUG
	void LateUpdate() 
	{
		// The reset key works only while this screen is the current controller.
		if(mCore.currentController != this)
			return;
		
		if(Input.GetKeyDown(KeyCode.R) && SocialManager.Instance.IsLoggedIn)
		{
			Debug.Log("Reset Achievement");
			StartCoroutine( resetAllAchievement() );
		}
	}
	
	/// <summary>
	/// Deletes each earned achievement in turn, waiting for every request to finish. It then marks
	/// every row unearned and resets the rule state, whatever the deletion results were.
	/// </summary>
	private IEnumerator resetAllAchievement()
	{
		ProgressHandler.instance.showProgress(true);
		foreach(AchievementData data in SocialManager.Instance.AchievementList)
		{
			if(data.mEarned)
			{
				yield return StartCoroutine( deleteAchievement(data.mTitle) );
			}
		}
		ProgressHandler.instance.hideProgress();
		
		for(int i=0; i< mAchievementList.Count; i++)
		{
			mAchievementList[i].SetIsEarned(false);
		}

		AchievementRuleHandler.instance.resetAchievementRules();
	}
	
	private IEnumerator deleteAchievement(string achievementTitle)
	{
		// The title becomes a slug: lowercased with spaces turned into underscores, e.g. "First
		// Blood" becomes "first_blood".
		string title = achievementTitle.ToLower().Replace(" ", "_");
		
		FBWrapper.FBRequestResult result = new FBWrapper.FBRequestResult();
		// The coroutine fills result, which is read only after it completes.
		yield return StartCoroutine(SocialManager.Instance.FBManager.DeleteAchievement(result, mAchievementURLPrefix + title + mAchievementURLExtension));
		
		if(result.Success)
		{
			Debug.Log(achievementTitle + " removed!");
		}else
		{
			Debug.Log ("Fail to remove " + achievementTitle);
		}
	}
	#endregion
	
	private void GenerateAchievementList()
	{
		List<AchievementData> achievementDataList = AchievementUtils.LoadAchievementCollection(mAchievementFileName);
		
		// Remove Hidden Achievemnts
		for(int i=achievementDataList.Count-1; i>=0; i--)
		{
			// Walking backwards lets RemoveAt drop hidden entries without skipping the element
			// that shifts into the freed slot.
			if(achievementDataList[i].mHidden) achievementDataList.RemoveAt(i); 
		}
		
		mAchievementList = new List<AchievementContent>(achievementDataList.Count);
		for(int i=0; i<achievementDataList.Count; i++)
		{
			// Each row is placed under the achievement sizer at its origin; the sizer arranges the
			// rows on Refresh.
			GameObject item = Instantiate(mItemPrefab) as GameObject;
			item.transform.parent = mAchievementContainerSizer.transform;
			item.transform.localPosition = Vector3.zero;

			AchievementContent content = item.GetComponent<AchievementContent>();
			content.SetContent(achievementDataList[i].mIconName, achievementDataList[i].title, achievementDataList[i].description, false);

			// Setting ProgressBar
			string achievementID = achievementDataList[i].mId;
			// Progress bar visibility, fill fraction and "current / target" text all come from
			// AchievementRuleHandler, looked up by the achievement id.
			content.showProgressBar( AchievementRuleHandler.instance.isAchievementShowProgressBar( achievementID ) );
			content.setProgress( AchievementRuleHandler.instance.getAchievementProgress( achievementID ) );
			// Values are truncated to int and given group separators, e.g. 12345.7 and 50000 show
			// as "12,345 / 50,000" in an English culture.
			int currentValue = (int) AchievementRuleHandler.instance.getCurrentValue( achievementID );
			int targetValue = (int) AchievementRuleHandler.instance.getTargetValue( achievementID );
			content.setProgressBarText( currentValue.ToString("#,0")  + " / " + targetValue.ToString("#,0")  );

			mAchievementList.Add(content);

			// Each row is registered as a fixed-size layout item so the sizer can stack them. The
			// single Refresh after the loop lays out all rows at once.
			tk2dUILayoutItem layoutItem = new tk2dUILayoutItem();
			layoutItem.gameObj = item;
			layoutItem.layout = item.GetComponent<tk2dUILayout>();
			layoutItem.inLayoutList = true;
			layoutItem.fixedSize = true;
			layoutItem.sizeProportion = 1;
			
			 mAchievementContainerSizer.layoutItems.Add(layoutItem);
		}
		mAchievementContainerSizer.Refresh();
		
		// UpdateTabUI recomputes the length whenever a tab is shown, using that tab's count and
		// gap.
		UpdateContentLength(achievementDataList.Count);
	}
	
	/// <summary>
	/// Maps a stat row index to its GlobalStats value as text. The index order must match the order
	/// of the StatItem_ title keys.
	/// </summary>
	private void UpdateStatList(int index)
	{
		string statDesc = string.Empty;

		switch(index)
		{
			case 0:
				statDesc = GlobalStats.instance.mBestScore.ToString("#,0");
				break;
			case 1:
				// The trailing m is literal, so 1234 shows as "1,234m".
				statDesc = GlobalStats.instance.mLongestDistanceTraveled.ToString("#,0m");
				break;
			case 2:
				float lt = GlobalStats.instance.mLongestPlayTime;
				// Turns seconds into hh:mm:ss. For 3725: 3725/3600 floors to 1; 3725/60 is 62.08,
				// and mod 60 that floors to 2; 3725 mod 60 is 5. The result is 01:02:05. Hours are
				// not wrapped at 24.
				string longestTime = string.Format("{0:00}:{1:00}:{2:00}",
				  Mathf.Floor(lt / 3600),
				  Mathf.Floor((lt / 60) % 60),
				  Mathf.Floor(lt % 60));

				statDesc = longestTime;
				break;
			case 3:
				statDesc = GlobalStats.instance.mTotalDistanceTraveled.ToString("#,0m");
				break;
			case 4:
				float tt = GlobalStats.instance.mTotalPlayTime;
				string totalTime = string.Format("{0:00}:{1:00}:{2:00}",
				  Mathf.Floor(tt / 3600),
				  Mathf.Floor((tt / 60) % 60),
				  Mathf.Floor(tt % 60));

				statDesc = totalTime;
				break;
			case 5:
				statDesc = GlobalStats.instance.mTotalCoinsCollected.ToString("#,0");
				break;
			case 6:
				statDesc = GlobalStats.instance.mTotalEnemiesKilled.ToString("#,0");
				break;
			case 7:
				statDesc = GlobalStats.instance.mTotalPlaythrough.ToString("#,0");
				break;
			case 8:
				statDesc = GlobalStats.instance.mTotalJump.ToString("#,0");
				break;
			case 9:
				statDesc = GlobalStats.instance.mTotalDestructiblesDestroyed.ToString("#,0");
				break;
			case 10:
				statDesc = GlobalStats.instance.mTotalPowerupPickedUp.ToString("#,0");
				break;
			case 11:
				statDesc = GlobalStats.instance.mTotalBulletDeflected.ToString("#,0");
				break;
			case 12:
				statDesc = GlobalStats.instance.mTotalDoubleJump.ToString("#,0");
				break;
			case 13:
				statDesc = GlobalStats.instance.mTotalFireBarrelDestroyed.ToString("#,0");
				break;
			case 14:
				statDesc = GlobalStats.instance.mTotalPillarTrapDestroyed.ToString("#,0");
				break;
			case 15:
				statDesc = GlobalStats.instance.mTotalMineDestroyed.ToString("#,0");
				break;
			case 16:
				statDesc = GlobalStats.instance.mTotalTrapTriggered.ToString("#,0");
				break;
			case 17:
				statDesc = GlobalStats.instance.mTotalSuperExecuted.ToString("#,0");
				break;
			case 18:
				statDesc = GlobalStats.instance.mTotalRevive.ToString("#,0");
				break;
			case 19:
				statDesc = GlobalStats.instance.mTotalGetBurned.ToString("#,0");
				break;
			case 20:
				statDesc = GlobalStats.instance.mTotalDieToLava.ToString("#,0");
				break;
			case 21:
				statDesc = GlobalStats.instance.mTotalBikeCrashed.ToString("#,0");
				break;
		}
		// An index with no case leaves the description empty.
		mStatList[index].SetDescription(statDesc);
	}

	private void GenerateStatTexts()
	{
		mStatList = new List<StatContent>(mStatItemCount);
		for(int i = 0; i < mStatItemCount; i++)
		{
			GameObject item = Instantiate(mStatPrefab) as GameObject;
			item.transform.parent = mStatsContainerSizer.transform;
			item.transform.localPosition = Vector3.zero;
			
			StatContent content = item.GetComponent<StatContent>();
			content.SetTitle(LanguageManager.Instance.GetTextValue(mStatItemPrefix + i));

			mStatList.Add(content);
			
			// The row must be added to mStatList first, because UpdateStatList writes through
			// mStatList[index].
			UpdateStatList(i);
			
			tk2dUILayoutItem layoutItem = new tk2dUILayoutItem();
			layoutItem.gameObj = item;
			layoutItem.layout = item.GetComponent<tk2dUILayout>();
			layoutItem.inLayoutList = true;
			layoutItem.fixedSize = true;
			layoutItem.sizeProportion = 1;
			
			mStatsContainerSizer.layoutItems.Add(layoutItem);
		}
		mStatsContainerSizer.Refresh();
		
		UpdateContentLength(mStatItemCount);
	}
	
	/// <summary>
	/// Only the title's parent and the shared back and talvirio buttons are toggled here; UpdateUI
	/// shows or hides the lists.
	/// </summary>
	protected override void SetVisible(bool visible)
	{	
		mTitle.transform.parent.gameObject.SetActive(visible);
		showTalvirioButton(visible);
		showBackButton(visible);
	}
	
	public void OnScroll(tk2dUIScrollableArea scroll)
	{
	}
	
	private void UpdateContentLength(int totalItems)
	{
		// Callers must set mCurrentTab first, since it picks which gap is used.
		float gap = mCurrentTab==ACHIEVEMENT_TAB.ACHIEVEMENT ? mGapBetweenItem : mStatGapBetweenItem;
		mScrollArea.ContentLength = (totalItems * gap);
	}
	
	/// <summary>
	/// Swaps the container the scroll area moves and activates only that one, so only the current
	/// tab's rows are shown.
	/// </summary>
	private void updateContainerSizer()
	{
		if(mCurrentTab==ACHIEVEMENT_TAB.ACHIEVEMENT)
		{
			mScrollArea.contentContainer = mAchievementContainerSizer.gameObject;
			mAchievementContainerSizer.gameObject.SetActive( true );
			mStatsContainerSizer.gameObject.SetActive( false );
		}else
		{
			mScrollArea.contentContainer = mStatsContainerSizer.gameObject;
			mAchievementContainerSizer.gameObject.SetActive( false );
			mStatsContainerSizer.gameObject.SetActive( true );
		}
	}
	
	/// <summary>
	/// Shows the progress indicator while SocialManager fetches earned achievements. It then copies
	/// each row's earned flag from SocialManager.Instance.AchievementList, pairing rows and entries
	/// by index.
	/// </summary>
	private IEnumerator UpdateAchievementList()
	{
		ProgressHandler.instance.showProgress(true);
		FBWrapper.FBRequestResult result = new FBWrapper.FBRequestResult();
		yield return StartCoroutine(SocialManager.Instance.GetFBEarnedAchievements(result));
		ProgressHandler.instance.hideProgress();
		Debug.Log (SocialManager.Instance.FBEarnedAchievementIDList.Count);
		if(result.Success)
		{
			
			for(int i=0; i< mAchievementList.Count; i++)
			{
				mAchievementList[i].SetIsEarned(SocialManager.Instance.AchievementList[i].mEarned);
			}
			// Passing false avoids starting another fetch and takes UpdateUI's branch that shows
			// the scroll bar and area.
			UpdateUI(false);
			
		}else
		{
			Debug.Log("Failed");
		}
	}
	
	private void RefreshAchievementLabels()
	{
		for(int i=0; i<mAchievementList.Count; i++)
		{
			mAchievementList[i].SetLabels(SocialManager.Instance.AchievementList[i].title,
				SocialManager.Instance.AchievementList[i].description);
		}
	}
	
	private void ResetScrollOffset()
	{
		// A value of 0 puts the view at the top of the content.
		mScrollArea.Value = 0.0f;
		OnScroll(mScrollArea);
	}
	
	public void NextTabButton()
	{
		// Incrementing the enum moves to the next tab; reaching TOTAL wraps back to the first.
		++mCurrentTab;
		if(mCurrentTab == ACHIEVEMENT_TAB.TOTAL)
		{
			mCurrentTab = ACHIEVEMENT_TAB.ACHIEVEMENT;
		}
		ResetScrollOffset();
		UpdateTabUI(false);
	}
	
	public void PrevTabButton()
	{
		--mCurrentTab;
		// Going below the first tab wraps to STATISTICS.
		if(mCurrentTab < 0)
		{
			mCurrentTab = ACHIEVEMENT_TAB.STATISTICS;
		}
		ResetScrollOffset();
		UpdateTabUI(false);
	}
	
	public IEnumerator FBLoginButtonClicked(tk2dUIItem item)
	{
		// mIsEnabled blocks a second tap while login runs. It is restored when Login finishes,
		// whether or not it succeeded.
		if(!mIsEnabled) yield break;
		mIsEnabled = false;
		
		// Start login
		ProgressHandler.instance.showProgress(true);
		FBWrapper.FBRequestResult result = new FBWrapper.FBRequestResult();
		yield return StartCoroutine(SocialManager.Instance.Login(result));
		ProgressHandler.instance.hideProgress();
		mIsEnabled = true;
		
		if(result.Success)
		{
			FBWrapper.FBUser user = SocialManager.Instance.FBManager.FBUser;
			Debug.Log("Welcome " + user.Name);
			// true makes UpdateUI fetch earned achievements now that the user is logged in.
			UpdateUI(true);
		}else
		{
			Debug.Log ("Login FAILED!");
			yield break;
		}
	}

	private void SetAchievementContentsVisible(bool visible)
	{
		for(int i=0; i < mAchievementList.Count; i++)
		{
			mAchievementList[i].gameObject.SetActive(visible);
		}
	}

	private void SetStatTextsVisible(bool visible)
	{
		for(int i=0; i < mStatList.Count; i++)
		{
			// Stat values are re-read from GlobalStats each time the rows are shown.
			if(visible) UpdateStatList(i);
			mStatList[i].gameObject.SetActive(visible);
		}
	}
	
	/// <summary>
	/// Hides the scroll bar and area first. They are shown again at once on the statistics tab, or
	/// when logged in and no fetch is requested; after a fetch, UpdateAchievementList shows them.
	/// When logged out on the achievement tab, the login button is shown instead, using the current
	/// language's sprite.
	/// </summary>
	public void UpdateUI(bool updateAchievements)
	{
		mScrollBar.SetActive(false);
		mScrollArea.gameObject.SetActive(false);
		if(mCurrentTab == ACHIEVEMENT_TAB.ACHIEVEMENT)
		{
			if(SocialManager.Instance.IsLoggedIn)
			{
				mFBButton.gameObject.SetActive(false);
				if(updateAchievements)
				{
					StartCoroutine(UpdateAchievementList());
				}
				else
				{
					mScrollBar.SetActive(true);
					mScrollArea.gameObject.SetActive(true);
				}
			}else
			{
				// Show FB Login Button if current tab is Achievements
				mFBButtonImage.SetSprite("login to facebook button_" + LanguageManager.Instance.language);
				mFBButton.gameObject.SetActive(true);
				mScrollBar.SetActive(false);
				mScrollArea.gameObject.SetActive(false);
			}
		}else
		{
			mFBButton.gameObject.SetActive(false);
			
			// Statistics
			mScrollBar.SetActive(true);
			mScrollArea.gameObject.SetActive(true);
		}
	}
	
	public void UpdateTabUI(bool updateAchievements)
	{
		switch(mCurrentTab)
		{
			case ACHIEVEMENT_TAB.ACHIEVEMENT:
				mTitle.text = LanguageManager.Instance.GetTextValue(mAchievementTitleKey);
				// The next button appears only on the first tab and the previous button only on
				// the last.
				mNextTabButton.gameObject.SetActive(true);
				mPrevTabButton.gameObject.SetActive(false);
				updateContainerSizer();
				UpdateContentLength(mAchievementList.Count);
				break;
			case ACHIEVEMENT_TAB.STATISTICS:
				mTitle.text = LanguageManager.Instance.GetTextValue(mStatTitleKey);
				mNextTabButton.gameObject.SetActive(false);
				mPrevTabButton.gameObject.SetActive(true);
				updateContainerSizer();
				UpdateContentLength(mStatList.Count);
				break;
		}
		UpdateUI(updateAchievements);
	}
	
	public override void OnMenuEnter()
	{
		base.OnMenuEnter ();
		
		UpdateAchievementList();
		ResetScrollOffset();
		// The screen always opens on the achievement tab, and UpdateTabUI(true) fetches earned
		// flags when logged in.
		mCurrentTab = ACHIEVEMENT_TAB.ACHIEVEMENT;
		UpdateTabUI(true);
		SetVisible(true);
		
		// After the first entry, the panel moves down 600 from where OnMenuExit left it. The first
		// time, it slides in from 600 above its scene position.
		if(!mIsFirstTime)
		{
			SlideRelativeTo(mTitle.transform, new Vector2(0.0f, -600.0f), mCore.mSlideInDuration, 0.0f, mCore.mEaseType);
			SlideRelativeTo(mBackground.transform, new Vector2(0.0f, -600.0f), mCore.mSlideInDuration, 0.0f, mCore.mEaseType, true);
		}else
		{
			SlideRelativeFrom(mTitle.transform, new Vector2(0.0f, 600.0f), mCore.mSlideInDuration, 0.0f, mCore.mEaseType);
			SlideRelativeFrom(mBackground.transform, new Vector2(0.0f, 600.0f), mCore.mSlideInDuration, 0.0f, mCore.mEaseType, true);
		}

		backButtonSlideIn();
		talvirioButtonSlideIn();
		
		mIsFirstTime = false;
	}
	
	public override void OnMenuExit()
	{
		base.OnMenuExit ();
		// Moves up by 600, which the next OnMenuEnter reverses with its -600 move.
		SlideRelativeTo(mTitle.transform, new Vector2(0.0f, 600.0f), mCore.mSlideOutDuration, 0.0f, mCore.mEaseType);
		SlideRelativeTo(mBackground.transform, new Vector2(0.0f, 600.0f), mCore.mSlideOutDuration, 0.0f, mCore.mEaseType, true);

		backButtonSlideOut();
		talvirioButtonSlideOut();
	}
}
