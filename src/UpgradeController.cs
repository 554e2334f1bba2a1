/*
 * Runs the upgrade screen. Start first sets each powerup's level from its earned achievements, or
 * resets all levels to default when achievements are not synced, and then builds one UpgradeItem
 * row per PowerupData. OnMenuEnter and OnMenuExit slide the screen's panels in and out, and the
 * screen listens for currency balance changes only between those two calls. Tapping a row's info
 * button fills and stacks the info panel's text and slides it in; two flags keep the slide-in and
 * slide-out from overlapping. On the first visit a tutorial overlay is shown, and closing it opens
 * the info panel for the first powerup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Soomla.Store;

public class UpgradeController : BaseController 
{
	public float			mInfoSlideDuration = 0.25f;
	public float			mInfoSlideDelay = 0.1f;
	public Holoville.HOTween.EaseType	mInfoSlideEaseType = Holoville.HOTween.EaseType.EaseInOutQuad;
	/// <summary>
	/// Vertical gap below the full description, before the first level line; mInfoLevelGaps is the
	/// gap between later level lines.
	/// </summary>
	public float	mInfoParagraphGaps = 20f;
	public float	mInfoLevelGaps = 10f;

	/// <summary>
	/// onLanguageChanged picks one of these as the wrap width for every info text mesh, depending
	/// on whether the language is "zh-CHS".
	/// </summary>
	public int mTextWordWrapWidthForChinese = 590;
	public int mTextWordWrapWidthForArial = 500;

	public GameObject		mUpgradeMenu;
	public Transform		mCoinIndicatorTransform;
	public Transform		mGemIndicatorTransform;
	public Transform		mScrollableAreaTransform;
	public Transform		mUpgradeItemHolderTransform;
	public Transform		mBackgroundTransform;
	public Transform		mTitleTransform;
	public GameObject		mContentGO;
	public tk2dUILayoutContainerSizer	mContainerSizer;
	public GameObject		mUpgradeItemPrefab;

	public tk2dTextMesh	mTextMeshCoin;
	public tk2dTextMesh	mTextMeshGem;
	public tk2dUIScrollableArea	mUpgradeItemScrollableArea;

	public GameObject	mInfoMessage;
	public tk2dBaseSprite		mInfoTransparentOverlay;
	public Transform		mInfoBGTransform;
	public tk2dSpriteAnimator	mInfoCharacterAnimator;
	public tk2dSpriteAnimator	mInfoPowerupEffectAnimator;
	public tk2dTextMesh	mInfoTitle;
	public tk2dTextMesh[]	mInfoTextMeshList;

	/// <summary>
	/// True only after the info slide-in finishes, so Escape and back are ignored while the panel
	/// is still moving in.
	/// </summary>
	private bool 						mInfoMessageEnabled = false;
	/// <summary>
	/// Set as soon as a slide starts, so a second slide-in or slide-out call is dropped until the
	/// opposite slide runs.
	/// </summary>
	private bool						mInfoMessageSlideIn = false;

	public GameObject mChineseFont;
	public GameObject mArialFont;

	public string	mCharacterRunAnimation = "x_run";
	public string	mCharacterBikeAnimation = "x_bike";
	public Vector2	mCharacterBikePositionOffset = new Vector2(0f, 50f);

	/// <summary>
	/// FirstTimeManager key that is marked only when the tutorial overlay finishes sliding out.
	/// </summary>
	private string 	mKeyFirstTimeEnterUpgradeScreen = "EnterUpgradeScreen";
	/// <summary>
	/// When true and the player is not logged in, the content is hidden and the Facebook login
	/// screen is shown first.
	/// </summary>
	public bool	mPromptFBLogin = true;

	/// <summary>
	/// Recorded after setupInfoMessage moves the character off-screen, so it is the hidden run
	/// position; the bike pose adds mCharacterBikePositionOffset to it.
	/// </summary>
	private Vector2	mCharacterRunPosition;

	public GameObject		mFirstTimeMessageGO;
	public Transform		mFirstTimeBGTransform;
	public GameObject		mFirstTimeTransparentOverlayGO;
	private tk2dBaseSprite[] mFirstTimeTransparentOverlayList;

	public Transform mTabScreenInstructionTransform;

	/// <summary>
	/// Deactivated rows kept for reuse by getUpgradeItem.
	/// </summary>
	private Stack<UpgradeItem>			mUpgradeItemCache 	= new Stack<UpgradeItem>();
	private List<UpgradeItem> 			mUpgradeItemList 	= new List<UpgradeItem>();


	/// <summary>
	/// Copied from the core controller in Start and passed to each row; when true, rows show a
	/// price of 0.
	/// </summary>
	private bool mDebugPrice = false;

	protected override void Awake()
	{
		// Moves the info and tutorial panels off-screen so that their later slides land in place,
		// then hides the whole screen.
		base.Awake();
		TransitionDidFinishCallback += coreController.TransitionDidFinish;	

		setupInfoMessage();
		setupFirstTimeMessage();

		SetVisible( false );
	}

	protected override void onLanguageChanged(LanguageManager languageManager)
	{
		base.onLanguageChanged(languageManager);

		// Drops the balance subscription that OnMenuEnter adds.
		StoreEvents.OnCurrencyBalanceChanged -= onCurrencyBalanceChanged;

		bool chinese = languageManager.language == "zh-CHS";
		foreach( tk2dTextMesh textMesh in mInfoTextMeshList )
		{
			// Each info text mesh gets its font data from whichever font object matches the
			// language.
			textMesh.font = (chinese ? mChineseFont : mArialFont).GetComponent<tk2dFont>().data;
			textMesh.wordWrapWidth = chinese ? mTextWordWrapWidthForChinese : mTextWordWrapWidthForArial;
		}
	}



	// Use this for initialization
	void Start () 
	{
		// Levels are synced from achievements before the rows are built, so each row's first
		// refresh reads the synced levels.
		mDebugPrice = coreController.mDebugPrice;
		checkUpgradeDataLevelByAchievement();
		Social.SocialManager.Instance.AchievementManager.EvtOnFBAchievementSyncFinished += checkUpgradeDataLevelByAchievement;

		setupUpgradeItem();

		// Applies fonts and wrap widths for the current language once at startup.
		onLanguageChanged(LanguageManager.Instance);
	}

	void LateUpdate()
	{
		// Input is handled only while this controller is the current one.
		if( mCore.currentController != this ) return;

		if( mInfoMessageEnabled && Input.GetKeyDown(KeyCode.Escape) )
		{
			onInfoMessageBack();
		}
		
		// Keyboard shortcuts: R resets the upgrade levels, C adds 1024 coins, V removes the whole
		// coin balance. Each one refreshes the affected labels.
		if (Input.GetKeyDown(KeyCode.R)) 
		{
			Debug.Log( "Force Reset Upgrade Status" );
			PowerupUpgradeManager.instance.saveAsDefault();
			refreshUpgradeItem();
		}

		if (Input.GetKeyDown(KeyCode.C)) 
		{
			Debug.Log( "Force Add 1024 Coins" );
			PlayerManager.instance.addCoin( 1024 );
			refreshCoinAndGem();
			refreshUpgradeItem();
		}

		if (Input.GetKeyDown(KeyCode.V)) 
		{
			Debug.Log( "Force Reset Coins to 0" );
			PlayerManager.instance.minusCoin( PlayerManager.instance.coin );
			refreshCoinAndGem();
			refreshUpgradeItem();
		}
	}


	protected override void SetVisible( bool visible )
	{
		mUpgradeMenu.SetActive( visible );

		showBackButton( visible );

		mContentGO.SetActive( visible );
	}

	public override void OnMenuEnter()
	{
		base.OnMenuEnter();

		// Kept subscribed until OnMenuExit or onLanguageChanged removes it.
		StoreEvents.OnCurrencyBalanceChanged += onCurrencyBalanceChanged;

		refreshUpgradeItem();
		refreshCoinAndGem();

		SetVisible( true );

		// isFirstTime means the tutorial key has not been marked yet; mIsFirstTime only tells the
		// first entry apart from later entries, so that the right slide is used.
		bool isFirstTime = FirstTimeManager.instance.isFirstTime(mKeyFirstTimeEnterUpgradeScreen);

		// Setup UI
		if( !mIsFirstTime )
		{
			// On later entries the panels are still 600 units up from the last OnMenuExit, so they
			// slide back down by 600.
			SlideRelativeTo(mBackgroundTransform, new Vector2(0f, -600f), mCore.mSlideInDuration, 0f, mCore.mEaseType, false);
			SlideRelativeTo(mTitleTransform, new Vector2(0f, -600f), mCore.mSlideInDuration, 0f, mCore.mEaseType, false);
			SlideRelativeTo(mCoinIndicatorTransform, new Vector2(0f, -600f), mCore.mSlideInDuration, 0f, mCore.mEaseType, false);
			SlideRelativeTo(mGemIndicatorTransform, new Vector2(0f, -600f), mCore.mSlideInDuration, 0f, mCore.mEaseType, false);
		}
		else
		{
			mIsFirstTime = false;

			// On the first entry the panels sit at their laid-out positions, so they start 600
			// units above and slide into place.
			SlideRelativeFrom(mBackgroundTransform, new Vector2(0f, 600f), mCore.mSlideInDuration, 0f, mCore.mEaseType, false);
			SlideRelativeFrom(mTitleTransform, new Vector2(0f, 600f), mCore.mSlideInDuration, 0f, mCore.mEaseType, false);
			SlideRelativeFrom(mCoinIndicatorTransform, new Vector2(0f, 600f), mCore.mSlideInDuration, 0f, mCore.mEaseType, false);
			// The tutorial starts when the gem indicator lands, but only if it has not been seen
			// and no login prompt is needed.
			if ((!mPromptFBLogin || Social.SocialManager.Instance.IsLoggedIn) && isFirstTime)
			{
				HotweenHelper.SlideRelativeFrom(mGemIndicatorTransform, new Vector2(0f, 600f), 
				           mCore.mSlideInDuration, 0f, mCore.mEaseType, onFirstTimeEnter);
			}
			else
			{
				SlideRelativeFrom(mGemIndicatorTransform, new Vector2(0f, 600f), mCore.mSlideInDuration, 0f, mCore.mEaseType, false);
			}
		}

		// Passes false exactly when the tutorial is about to take over the screen.
		backButtonSlideIn( !(isFirstTime && (!mPromptFBLogin || Social.SocialManager.Instance.IsLoggedIn)) );

		if(mPromptFBLogin && !Social.SocialManager.Instance.IsLoggedIn)
		{
			mContentGO.SetActive(false);
			// The callback is assigned, not added, so it replaces any earlier one; after login it
			// shows the content, waits for the achievement sync and runs the tutorial if it has
			// not been seen.
			FacebookLoginController.instance.EvtOnFacebookLogin = ()=>{
				StartCoroutine(waitForAchievementSync());
				if (isFirstTime)
				{
					onFirstTimeEnter();
				}
			};
			FacebookLoginController.instance.OnMenuEnter();
		}
	}

	/// <summary>
	/// Shows the content with a progress indicator and polls once per fixed update until
	/// achievements are synced, then refreshes the rows.
	/// </summary>
	private IEnumerator waitForAchievementSync()
	{
		mContentGO.SetActive(true);
		ProgressHandler.instance.showProgress(true);
		while(!Social.SocialManager.Instance.AchievementManager.AchievementSynced)
		{
			yield return new WaitForFixedUpdate();
		}

		refreshUpgradeItem();
		ProgressHandler.instance.hideProgress();
	}

	public override void OnMenuExit()
	{
		base.OnMenuExit();
		StoreEvents.OnCurrencyBalanceChanged -= onCurrencyBalanceChanged;

		// Setup UI
		SlideRelativeTo(mBackgroundTransform, new Vector2(0f, 600f), mCore.mSlideInDuration, 0f, mCore.mEaseType, false);
		SlideRelativeTo(mTitleTransform, new Vector2(0f, 600f), mCore.mSlideInDuration, 0f, mCore.mEaseType, false);
		SlideRelativeTo(mCoinIndicatorTransform, new Vector2(0f, 600f), mCore.mSlideInDuration, 0f, mCore.mEaseType, false);
		SlideRelativeTo(mGemIndicatorTransform, new Vector2(0f, 600f), mCore.mSlideInDuration, 0f, mCore.mEaseType, false);
		
		backButtonSlideOut(true);

		FacebookLoginController.instance.OnMenuExit();
	}

	private void onCurrencyBalanceChanged( VirtualCurrency virtualCurrency, int balance, int amountAdded )
	{
		refreshCoinAndGem();
	}

	private void refreshCoinAndGem()
	{
		// The "#,0" format groups thousands without decimals, so 12345 becomes "12,345" with the
		// culture's separator, followed by a space and one glyph given by its character code.
		mTextMeshCoin.text = PlayerManager.instance.coin.ToString( "#,0" ) + " " + System.Convert.ToChar(164);

		mTextMeshGem.text = PlayerManager.instance.gem.ToString( "#,0" ) + " " + System.Convert.ToChar(182);
	}

	private void refreshUpgradeItem()
	{
		foreach (UpgradeItem item in mUpgradeItemList)
		{
			item.refresh();
		}
	}

	/// <summary>
	/// Registered as each row's upgrade callback; every row is refreshed because spending coins can
	/// disable other rows' buttons.
	/// </summary>
	private void updateUpgradeStatus()
	{
		refreshUpgradeItem();
		refreshCoinAndGem();
	}

	private void checkUpgradeDataLevelByAchievement()
	{
		// Without a sync, levels are reset to default instead of being derived.
		if(!Social.SocialManager.Instance.AchievementManager.AchievementSynced)
		{
			PowerupUpgradeManager.instance.saveAsDefault();
			return;
		}
		foreach( PowerupData powerupData in UpgradeSettings.instance.mPowerupDataList )
		{
			int maxLv = _checkUpgradeDataLevelByAchievement(powerupData);
			PowerupUpgradeManager.instance.setPowerupLevel(powerupData.mName, maxLv);
		}
		// Saves once, after all powerups are updated.
		PowerupUpgradeManager.instance.save();
	}

	/// <summary>
	/// Counts earned achievements in order and stops at the first one that is found unearned. With
	/// IDs [A,B,C], A earned and B unearned, the result is 1. An ID missing from AchievementList is
	/// skipped without stopping, so with A earned, B missing and C earned the result is 3. An empty
	/// ID list gives 0.
	/// </summary>
	private int _checkUpgradeDataLevelByAchievement(PowerupData powerupData)
	{		
		int returnLevel = 0;
		bool shouldBreak = false;
		for( int j=0; j<powerupData.mAchievementID.Count; j++ )
		{
			for( int k=0; k<Social.SocialManager.Instance.AchievementList.Count; k++ )
			{
				if( Social.SocialManager.Instance.AchievementList[k].mId == powerupData.mAchievementID[j] )
				{
					if( Social.SocialManager.Instance.AchievementList[k].mEarned )
					{
						returnLevel = j + 1;
					}
					else
					{
						shouldBreak = true;
					}
					break;
				}
			}
			if(shouldBreak)
			{
				break;
			}
		}
		return returnLevel;
	}

	private void setupUpgradeItem()
	{
		foreach( PowerupData powerupData in UpgradeSettings.instance.mPowerupDataList )
		{
			UpgradeItem newItem = getUpgradeItem();
			// setUpgradeItemData refreshes the row at once.
			newItem.setUpgradeItemData( powerupData );
			newItem.mDebugPrice = mDebugPrice;
			newItem.mUpgradeDelegateCallback += updateUpgradeStatus;
			newItem.mOnInfoButtonClicked += onInfoButtonClick;

			newItem.EvtOnButtonDown += buttonDownImp;
			newItem.EvtOnButtonUp += buttonUpImp;

			// Each powerup's name is also a FirstTimeManager key that onInfoButtonClick marks; a
			// row glows until its info has been opened.
			if( FirstTimeManager.instance.isFirstTime(powerupData.mName) )
			{
				newItem.enableIconGlow();
			}
			else
			{
				newItem.disableIconGlow();
			}

			tk2dUILayoutItem layoutItem = new tk2dUILayoutItem();
			layoutItem.gameObj = newItem.gameObject;
			layoutItem.layout = newItem.GetComponent<tk2dUILayout>();
			layoutItem.inLayoutList = true;
			layoutItem.fixedSize = true;
			layoutItem.sizeProportion = 1f; // Set as 0f for invisible UIItem
			mContainerSizer.layoutItems.Add(layoutItem);

			mUpgradeItemList.Add(newItem);
		}
		// Example: 5 rows with a spacing of 120 give a scroll length of 600.
		mContainerSizer.Refresh();
		mUpgradeItemScrollableArea.ContentLength = mUpgradeItemList.Count * mContainerSizer.spacing;
	}

	/// <summary>
	/// Takes a pooled row when there is one. Otherwise it creates one under the holder at local
	/// zero, and the layout sizer positions it later.
	/// </summary>
	private UpgradeItem getUpgradeItem()
	{
		UpgradeItem newUpgradeItem = null;
		
		if (mUpgradeItemCache.Count > 0)
		{
			newUpgradeItem = mUpgradeItemCache.Pop();
			newUpgradeItem.gameObject.SetActive(true);
			return newUpgradeItem;
		}
		
		GameObject newItem = Instantiate(mUpgradeItemPrefab) as GameObject;
		Transform newTransform = newItem.transform;
		newTransform.parent = mUpgradeItemHolderTransform;
		newTransform.localPosition = Vector3.zero;
		
		newUpgradeItem = newItem.GetComponent<UpgradeItem>();
		
		return newUpgradeItem;
	}
	
	private void returnUpgradeItem(UpgradeItem upgradeItem)
	{
		upgradeItem.gameObject.SetActive(false);
		mUpgradeItemCache.Push(upgradeItem);
	}
	
	private void clearUpgradeItem(BaseController controller)
	{
		foreach (UpgradeItem upgradeItem in mUpgradeItemList)
		{
			returnUpgradeItem(upgradeItem);
		}
		
		mUpgradeItemList.Clear();
		mContainerSizer.layoutItems.Clear();
	}

	private void onUpgradeButtonClick()
	{
		if( !coreController.isCurrentControlEnable() ) return;
		
		isEnabled = false;
		
		coreController.ChangeController( this );
	}

	/// <summary>
	/// Moves each info part off-screen by exactly the amount that slideInInfoMessage moves it back:
	/// the background up 600, the character left 600, the instruction down 600, and the title and
	/// text right 750.
	/// </summary>
	private void setupInfoMessage()
	{
		mInfoBGTransform.Translate( new Vector2(0f, 600f) );
		mInfoCharacterAnimator.transform.Translate( new Vector2(-600f, 0f) );
		mTabScreenInstructionTransform.Translate( new Vector2(0f, -600f) );
		mInfoTitle.transform.Translate( new Vector2(750f, 0f) );
		for(int i=0; i<mInfoTextMeshList.Length; i++)
		{
			mInfoTextMeshList[i].transform.Translate( new Vector2(750f, 0f) );
		}

		mCharacterRunPosition = mInfoCharacterAnimator.transform.localPosition;

		mInfoMessage.SetActive(false);
	}

	private void onInfoButtonClick( PowerupData data )
	{
		// Disables this controller until endSlideOutCharacterInfo turns it back on.
		if( !coreController.isCurrentControlEnable() ) return;

		isEnabled = false;

		bool isBike = false;

		// Mark as already clicked
		FirstTimeManager.instance.mark( data.mName );
		foreach( UpgradeItem item in mUpgradeItemList )
		{
			if( item.mData == data )
			{
				item.disableIconGlow();
				break;
			}
		}

		// Picks the effect clip by display name. The bike shows no effect and uses the bike pose
		// instead; any other name still reactivates the effect animator below without playing a
		// new clip.
		switch( data.mDisplayName )
		{
		case "UpgradeCoin":
			mInfoPowerupEffectAnimator.Play( PowerupSettings.instance.mCoinMultiplierData.effectClipName );
			break;
		case "UpgradeMagnet":
			mInfoPowerupEffectAnimator.Play( PowerupSettings.instance.mCoinMagnetData.effectClipName );
			break;
		case "UpgradeRage":
			mInfoPowerupEffectAnimator.Play( PowerupSettings.instance.mRageChargeRateEnchanceData.effectClipName );
			break;
		case "UpgradeShield":
			mInfoPowerupEffectAnimator.Play( PowerupSettings.instance.mShieldData.effectClipName );
			break;
		case "UpgradeBike":
			isBike = true;

			mInfoPowerupEffectAnimator.gameObject.SetActive( false );
			mInfoCharacterAnimator.Play( mCharacterBikeAnimation );
			mInfoCharacterAnimator.transform.localPosition = mCharacterRunPosition;
			mInfoCharacterAnimator.transform.Translate( mCharacterBikePositionOffset );
			break;
		}
		if( !isBike )
		{
			mInfoPowerupEffectAnimator.gameObject.SetActive( true );
			mInfoCharacterAnimator.Play( mCharacterRunAnimation );
			mInfoCharacterAnimator.transform.localPosition = mCharacterRunPosition;
		}
		mInfoTitle.text = data.displayName;

		// Mesh 0 holds the full description, and mesh i holds the description for level i-1. Each
		// mesh goes below the one before it by that mesh's estimated height plus a gap. For
		// example, if the previous mesh is at y=100 and 40 units tall, mesh 1 goes to
		// 100-(40+20)=40.
		mInfoTextMeshList[0].text = LanguageManager.Instance.GetTextValue(data.mDisplayName + "FullDesc");
		// maxChars is raised to the text length so that the whole string can be drawn.
		mInfoTextMeshList[0].maxChars = mInfoTextMeshList[0].text.Length;
		for(int i = 1 ; i < mInfoTextMeshList.Length; ++i)
		{
			mInfoTextMeshList[i].text = data.getDescriptionForLevel(i-1);
			mInfoTextMeshList[i].maxChars = mInfoTextMeshList[i].text.Length;
			Bounds aabb = mInfoTextMeshList[i-1].GetEstimatedMeshBoundsForString(mInfoTextMeshList[i-1].text);
			mInfoTextMeshList[i].transform.localPosition = mInfoTextMeshList[i-1].transform.localPosition - new Vector3(0f, aabb.extents.y * 2f + (i == 1 ? mInfoParagraphGaps : mInfoLevelGaps));
		}

		slideInInfoMessage();
	}

	/// <summary>
	/// Staggers the parts: the background at 0, the character after one duration, the title after
	/// two, each text line another mInfoSlideDelay later, and then the instruction. With 0.25 and
	/// 0.1 and three lines, the lines start at 0.6, 0.7 and 0.8 and the instruction at 0.9.
	/// </summary>
	private void slideInInfoMessage()
	{
		if( mInfoMessageSlideIn ) return;
	
		mInfoMessageSlideIn = true;
		mInfoMessage.SetActive(true);

		HotweenHelper.FadeIn(mInfoTransparentOverlay, 0.75f, 0.25f);
		HotweenHelper.SlideRelativeTo(mInfoBGTransform, new Vector2(0f, -600f), mInfoSlideDuration, 0, mInfoSlideEaseType);
		HotweenHelper.SlideRelativeTo(mInfoCharacterAnimator.transform, new Vector2(600f, 0f), mInfoSlideDuration, mInfoSlideDuration, mInfoSlideEaseType);
		HotweenHelper.SlideRelativeTo(mInfoTitle.transform, new Vector2(-750f, 0f), mInfoSlideDuration, 2f * mInfoSlideDuration, mInfoSlideEaseType);

		float currentDelay = 2f * mInfoSlideDuration;
		for(int i=0; i<mInfoTextMeshList.Length; i++)
		{
			currentDelay += mInfoSlideDelay;
			HotweenHelper.SlideRelativeTo(mInfoTextMeshList[i].transform, new Vector2(-750f, 0f), mInfoSlideDuration, currentDelay, mInfoSlideEaseType);
		}

		// When this last tween finishes, back input is enabled.
		HotweenHelper.SlideRelativeTo(mTabScreenInstructionTransform, new Vector2(0f, 600f), mInfoSlideDuration, currentDelay + mInfoSlideDelay, mInfoSlideEaseType, endSlideInCharacterInfo);
	}

	/// <summary>
	/// Every part moves back at once; only the instruction tween's completion hides the panel and
	/// re-enables the controller.
	/// </summary>
	private void slideOutInfoMessage()
	{
		if( !mInfoMessageSlideIn ) return;

		mInfoMessageSlideIn = false;

		HotweenHelper.FadeOut(mInfoTransparentOverlay, 0.25f, 0f);
		HotweenHelper.SlideRelativeTo(mInfoBGTransform, new Vector2(0f, 600f), mInfoSlideDuration, 0, mInfoSlideEaseType);
		HotweenHelper.SlideRelativeTo(mInfoCharacterAnimator.transform, new Vector2(-600f, 0f), mInfoSlideDuration, 0, mInfoSlideEaseType);
		HotweenHelper.SlideRelativeTo(mInfoTitle.transform, new Vector2(750f, 0f), mInfoSlideDuration, 0, mInfoSlideEaseType);
		for(int i=0; i<mInfoTextMeshList.Length; i++)
		{
			HotweenHelper.SlideRelativeTo(mInfoTextMeshList[i].transform, new Vector2(750f, 0f), mInfoSlideDuration, 0, mInfoSlideEaseType);
		}
		HotweenHelper.SlideRelativeTo(mTabScreenInstructionTransform, new Vector2(0f, -600f), mInfoSlideDuration, 0, mInfoSlideEaseType, endSlideOutCharacterInfo);
	}

	private void endSlideInCharacterInfo()
	{
		mInfoMessageEnabled = true;
	}

	private void endSlideOutCharacterInfo()
	{
		mInfoMessage.SetActive(false);

		mIsEnabled = true;
	}

	private void onInfoMessageBack()
	{
		if( !mInfoMessageEnabled ) return;

		mInfoMessageEnabled = false;
		slideOutInfoMessage();	
	}

	/// <summary>
	/// Blocks input while the tutorial overlay is shown.
	/// </summary>
	private void onFirstTimeEnter()
	{
		mIsEnabled = false;

		mFirstTimeMessageGO.SetActive(true);
		onSlideInFirstTimeMessage();
	}

	private void onFirstTimeTargetButtonClicked()
	{
		onSlideOutFirstTimeMessage();

		mIsEnabled = true;
	}

	private void setupFirstTimeMessage()
	{
		mFirstTimeBGTransform.Translate( new Vector2(0f, 600f) );

		// The overlay's child sprites are collected once, so that each can be faded on its own.
		mFirstTimeTransparentOverlayList = mFirstTimeTransparentOverlayGO.GetComponentsInChildren<tk2dBaseSprite>();

		mFirstTimeTransparentOverlayGO.SetActive(false);
		mFirstTimeMessageGO.SetActive(false);
	}

	private void onSlideInFirstTimeMessage()
	{
		mFirstTimeTransparentOverlayGO.SetActive(true);
		foreach(tk2dBaseSprite sprite in mFirstTimeTransparentOverlayList)
		{
			HotweenHelper.FadeIn(sprite, 0.5f, 0.25f);
		}
		HotweenHelper.SlideRelativeTo(mFirstTimeBGTransform, new Vector2(0f, -600f), coreController.mSlideInDuration, 0, coreController.mEaseType);
	}

	private void onSlideOutFirstTimeMessage()
	{
		foreach(tk2dBaseSprite sprite in mFirstTimeTransparentOverlayList)
		{
			HotweenHelper.FadeOut(sprite, 0.25f, 0f);
		}
		HotweenHelper.SlideRelativeTo(mFirstTimeBGTransform, new Vector2(0f, -600f), coreController.mSlideInDuration, 0, coreController.mEaseType, onFirstTutorialSlideOutEnd);
	}

	private void onFirstTutorialSlideOutEnd()
	{
		// Marking the key makes isFirstTime false on later entries. The first powerup's info is
		// then opened, which needs mPowerupDataList to be non-empty.
		FirstTimeManager.instance.mark( mKeyFirstTimeEnterUpgradeScreen );
		mFirstTimeTransparentOverlayGO.SetActive(false);
		mFirstTimeMessageGO.SetActive(false);

		onInfoButtonClick( UpgradeSettings.instance.mPowerupDataList[0] );
	}



}
