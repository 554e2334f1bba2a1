/*
 * Runs a horizontally scrolling character picker. One CharacterButton is built for each
 * CharacterDetails entry under a holder transform, and the holder is eased so that the chosen
 * button sits at x = 0, while buttons grow or shrink with their distance from the center. Taps
 * (CharacterChanged), scroll release (onScroll, then LateUpdate) and startup all select through
 * setSelectedCharacterAccordingIndex, which moves the overlay, re-sorts the buttons, swaps the
 * select and unlock buttons and stores the name in GlobalSettings. Lock state is read from
 * CharacterStats, which achievements update after a login sync, and a locked character can be
 * bought with coins through a sliding purchase panel. A per-character info panel slides in and
 * cycles a still picture and run and attack animations through coroutines started by name.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class CharacterSelectionController : BaseController {

    /// <summary>
    /// Per-character settings, serializable so the list can be filled in the Inspector. The
    /// localized texts and sprite names are all built from mCharacterName and the two ratings.
    /// </summary>
    [System.Serializable]
    public class CharacterDetails
    {
	    public string mCharacterName;
	    public string mCharacterSpriteName;
	    public string mCharacterSpriteNameLock;
	    public GameObject mCharacterPortraitPrefab;
	    /// <summary>
	    /// Coin cost to unlock. getGlobalSettingsFromQuery can replace it at runtime, and
	    /// mDebugPrice makes every check read it as 0.
	    /// </summary>
	    public int mUnlockPrice;

	    public GameObject mSpriteAnimation;
	    /// <summary>
	    /// Turned into sprite names by the rating properties below, so 3 becomes "3_bar".
	    /// </summary>
	    public int mWeaponRating;
	    public int mSuperRating;

	    /// <summary>
	    /// Compared with mId in the SocialManager achievement list by checkAchievement.
	    /// </summary>
	    public string mAchievementID;
	    /// <summary>
	    /// Rewritten from CharacterStats by checkCharacterUnlockedStatus before the menu is shown,
	    /// so the true default only matters for buttons built in Start.
	    /// </summary>
	    [HideInInspector]
	    public bool mIsCharacterLocked = true;

	    /// <summary>
	    /// An empty spriteName falls back to the character name, and an empty lock name falls back
	    /// to that sprite name plus "_L". For example, ("Foo") gives the sprites "Foo" and "Foo_L".
	    /// </summary>
	    public CharacterDetails(string name, string spriteName = "", string spriteNameLock = "", int unlockPrice = 0)
	    {
		    mCharacterName = name;
		    mUnlockPrice = unlockPrice;
		    // Compared against string.Empty, so an explicitly passed null is not equal and is
		    // stored as given instead of being defaulted.
		    if (spriteName == string.Empty)
		    {
			    mCharacterSpriteName = mCharacterName;
		    } else mCharacterSpriteName = spriteName;

		    if (spriteNameLock == string.Empty)
		    {
			    mCharacterSpriteNameLock = mCharacterSpriteName + "_L";
		    } else mCharacterSpriteNameLock = spriteNameLock;
	    }

	    /// <summary>
	    /// Localized by the key "Char" + name, so "Foo" looks up "CharFoo".
	    /// </summary>
	    public string displayName
	    {
		    get{
			    return LanguageManager.Instance.GetTextValue("Char" + mCharacterName);
		    }
	    }

	    /// <summary>
	    /// For "Foo", this gives the info panel sprite "Character Info Foo pic".
	    /// </summary>
	    public string infoSpriteName
	    {
		    get{
			    return "Character Info " + mCharacterSpriteName + " pic";
		    }
	    }

	    /// <summary>
	    /// The key is "CharacterInfoWeapon" + name; superDesc below uses "CharacterInfoSuper" the
	    /// same way.
	    /// </summary>
	    public string weaponDesc
	    {
		    get{
			    return LanguageManager.Instance.GetTextValue("CharacterInfoWeapon" + mCharacterName);
		    }
	    }

	    public string superDesc
	    {
		    get{
			    return LanguageManager.Instance.GetTextValue("CharacterInfoSuper" + mCharacterName);
		    }
	    }

	    public string weaponRatingSpriteName
	    {
		    get{
			    return mWeaponRating.ToString() + "_bar";
		    }
	    }

	    public string superRatingSpriteName
	    {
		    get{
			    return mSuperRating.ToString() + "_bar";
		    }
	    }

        /// <summary>
        /// Scans the achievement list for the first entry whose id matches and returns that entry's
        /// earned flag. The break means later duplicates are never checked, and no match or an
        /// empty list returns false.
        /// </summary>
        public bool checkAchievement()
        {
            for (int i=0; i<Social.SocialManager.Instance.AchievementList.Count ; ++i)
            {
                if (Social.SocialManager.Instance.AchievementList[i].mId == mAchievementID)
                {
                    if (Social.SocialManager.Instance.AchievementList[i].mEarned)
                        return true;
                    break;
                }
            }

            return false;
        }
    }

	/// <summary>
	/// List order is the button index: it sets the holder offset, the toggle group index and the
	/// parallel mCharacterButtonList.
	/// </summary>
	public List<CharacterDetails>  mCharacterDetailsList = new List<CharacterDetails>();

	public GameObject mCharacterSelectionMenu = null;
	public GameObject mCharacterButtonPrefab = null;
	/// <summary>
	/// Used as the layout spacing, as the scroll content length per button, and as the holder
	/// offset per index in setSelectedCharacterAccordingIndex.
	/// </summary>
	public float mGapsBetweenCharacterButton = 200.0f;
	public tk2dTextMesh mTitle = null;
	public Transform mSelectedCharacterOverlay = null;
	public tk2dBaseSprite mSelectedCharacterOverlaySprite = null;
	public Transform mStartButtonTransform;
	public GameObject mCharSelectButton = null;
	public GameObject mCharUnlockButton = null;
	public BaseController mNextController;

	/// <summary>
	/// Filled in setupCharacterButton in the same order as mCharacterDetailsList, and indexed with
	/// the same i everywhere.
	/// </summary>
	private List<CharacterButton> mCharacterButtonList = new List<CharacterButton>();
	public Transform mCharacterHolderTransform = null;
	public tk2dUILayoutContainerSizer mButtonHolderContainerSizer = null;
	public tk2dUIScrollableArea mScrollableArea = null;
	public tk2dUIToggleButtonGroup mToggleButtonGroup = null;

	/// <summary>
	/// The purchase panel's authored y, captured in Awake; SlideOutPurchaseMessage returns the
	/// panel to it.
	/// </summary>
	private float mLockedSpriteOffset = 0;
	public string mLockedMessage = "CharUnlockRequirement";

	public TalvirioFenroRiaLoginController mTalvirioFenroRiaLoginController = null;
	public GameObject mPurchaseMessage = null;
	public GameObject mPurchaseButton = null;
	public GameObject mGoToStoreButton = null;
	public BaseController mStoreController = null;
	/// <summary>
	/// True while the purchase panel is open. The go-to-store path leaves it true so that
	/// OnMenuEnter reopens the panel on return.
	/// </summary>
	private bool mPurchaseMessageSlideIn = false;
	/// <summary>
	/// While true, LateUpdate damps the holder toward mTargetTransformPosition.
	/// </summary>
	private bool mNavigateToTargetCharacter = false;
	/// <summary>
	/// Set by onScroll and cleared in LateUpdate once the finger is up and the swipe has nearly
	/// stopped.
	/// </summary>
	private bool mIsScrolling = false;

	/// <summary>
	/// SmoothDamp target and its velocity state; the velocity must persist between frames for the
	/// damping to be continuous.
	/// </summary>
	private Vector3 mTargetTransformPosition = Vector3.zero;
	private Vector3 mRefVelocity = Vector3.zero;
	private float mSmoothTime = 0.2f;
	private float mCloseDistance = 0.1f;
	/// <summary>
	/// Buttons at x = 0 get mScaleMax, and buttons mMaxDist or further away get mScaleMin.
	/// </summary>
	public Vector2 mScaleMax = new Vector2(1.2f, 1.2f);
	public Vector2 mScaleMin = new Vector2(0.8f, 0.8f);
	private float mMinDist = 0.0f;
	private float mMaxDist = 640.0f;
	/// <summary>
	/// The index restored by backToPreviousSelectedCharacter; it is also deselected when the next
	/// selection is made.
	/// </summary>
	private int mPreviousSelectedIndex = 0;
	private int mSelectedIndex = 0;

	public tk2dTextMesh mCharLockedMessage;

	public GameObject mInfoMessage;
	public tk2dBaseSprite mInfoTransparentOverlay;
	public Transform mInfoBGTransform;
	public tk2dSprite mInfoSprite;
	public tk2dTextMesh mInfoTitle;
	public Transform[] mInfoTransformList;
	public tk2dTextMesh mInfoWeaponDesc;
	public tk2dTextMesh mInfoSuperDesc;
	public tk2dSprite mInfoWeaponRating;
	public tk2dSprite mInfoSuperRating;
	/// <summary>
	/// One array of text meshes for each mInfoTransformList entry, at the same index, cached in
	/// setupCharacterInfoMessage.
	/// </summary>
	List<tk2dTextMesh[]> mInfoDescTextMeshList = new List<tk2dTextMesh[]>();

	public float mInfoSlideDuration = 0.25f;
	public float mInfoSlideDelay = 0.1f;
	public EaseType mInfoSlideEaseType = EaseType.EaseInOutQuad;
	public float mInfoParagraphGaps = 20.0f;
	/// <summary>
	/// Seconds before the still picture turns into the run animation, and how long the animation
	/// shows before it turns back.
	/// </summary>
	public float mShowAnimationDelay = 5.0f;
	public float mShowAnimationDuration = 10.0f;
	/// <summary>
	/// Range for the random wait between attack animations.
	/// </summary>
	public float mAttackAnimationIntervalMin = 2.5f;
	public float mAttackAnimationIntervalMax = 5.5f;

	/// <summary>
	/// Becomes true only when the slide-in tween ends, so Back and Escape are ignored
	/// mid-animation.
	/// </summary>
	bool mCharacterInfoEnabled = false;
	private bool mCharacterInfoSlideIn = false;
	public tk2dSpriteAnimator mSpriteAnimator;
	/// <summary>
	/// Countdown to the next attack animation, driven by showInfoSpriteAnim.
	/// </summary>
	private float mInfoTimer = 0.0f;
	/// <summary>
	/// Index of the character whose info is open; the animation coroutines read it.
	/// </summary>
	private int mCharacterInfoIndex = 0;
	private string mCurrentAnimName;

	public Transform mInfoTabScreenInstruction;
	/// <summary>
	/// Copied from coreController in Start; when true, every price check, deduction and message
	/// uses 0.
	/// </summary>
	bool mDebugPrice = false;

	/// <summary>
	/// The three legs of the login-button shake in onCharSelectButtonClicked.
	/// </summary>
	public float mShakeDuration1 = 0.05f;
	public float mShakeDuration2 = 0.07f;
	public float mShakeDuration3 = 0.05f;
	public EaseType mShakeEaseType;

	/// <summary>
	/// Captures the layout values and moves the info panel off-screen before the first frame, then
	/// hides the menu.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		mIsFirstTime = true;

		// Read before the panel is deactivated so that SlideOutPurchaseMessage has a hidden
		// position to return to.
		mLockedSpriteOffset = mPurchaseMessage.transform.localPosition.y;
		mPurchaseMessage.SetActive(false);

		mButtonHolderContainerSizer.spacing = mGapsBetweenCharacterButton;

		// An empty list is only logged; execution continues.
		if (mCharacterDetailsList.Count <= 0)
		{
			Debug.LogError("CharacterSelectionController.mCharacterDetailsList: Character details not set!");
		}

		// Character Info setup
		setupCharacterInfoMessage();

		// Visibility
		SetVisible(false);
	}

	/// <summary>
	/// Order matters here: buttons must exist before the selection, sorting and language calls,
	/// because those index mCharacterButtonList.
	/// </summary>
	void Start()
	{
		mDebugPrice = coreController.mDebugPrice;

        // resync achievement status
        checkCharacterRelatedAchievementStatus();

        // From then on, each finished sync reapplies earned achievements to CharacterStats.
        Social.SocialManager.Instance.AchievementManager.EvtOnFBAchievementSyncFinished += checkCharacterRelatedAchievementStatus;
        

        



		// Setup Character Buttons
		setupCharacterButton();

		// Set selected character to previous play
		setSelectedToPreviousPlay();

		// initialize sorting order
		initializePurchaseMessageSortingOrder();
		// Both sorting calls add to the current orders, so running them again would stack the
		// offset.
		initializeInfoMessageSortingOrder();

		// Language init
		onLanguageChanged(LanguageManager.Instance);

		// Prices are read when a purchase happens, so a late override still takes effect for
		// buttons already built.
		StartCoroutine(getGlobalSettingsFromQuery());
	}

	/// <summary>
	/// Polls each frame until the query table exists, then overrides unlock prices whose key is
	/// present, for example "CharFooUnlockPrice". The value is unboxed as double and truncated, so
	/// 149.9 becomes 149; any other boxed type makes the cast throw. Entries named "X" are skipped.
	/// </summary>
	IEnumerator getGlobalSettingsFromQuery()
	{
		while (GlobalSettings.instance.globalSettingsFromQuery == null)
		{
			yield return null;
		}


		Hashtable globalSettingsQuery = GlobalSettings.instance.globalSettingsFromQuery;

		foreach (CharacterDetails details in mCharacterDetailsList)
		{
			if (details.mCharacterName == "X") continue;
			string key = "Char" + details.mCharacterName + "UnlockPrice";
			if (globalSettingsQuery.ContainsKey(key))
			{
				int unlockPrice = (int)((double)(globalSettingsQuery[key]));
				details.mUnlockPrice = unlockPrice;
			}
		}
	}

	/// <summary>
	/// Selects the first entry whose name matches the stored choice; with no match nothing is
	/// selected and the indices stay at 0.
	/// </summary>
	private void setSelectedToPreviousPlay()
	{
		for (int i=0; i<mCharacterDetailsList.Count ; ++i)
		{
			if (mCharacterDetailsList[i].mCharacterName == GlobalSettings.instance.mCharacterSelected)
			{
				setSelectedCharacterAccordingIndex(i);
				break;
			}
		}
		
	}

	private void initializePurchaseMessageSortingOrder()
	{
		// Lifts the panel above the buttons by count + 1 steps of CharacterButton.sortingOffset.
		// For example, 5 characters and an offset of 10 add 60.
		int sortingOffset = (mCharacterDetailsList.Count + 1) * CharacterButton.sortingOffset;

		// The true argument includes inactive children, which is needed because the panel was
		// deactivated in Awake.
		tk2dSprite[] spriteList = mPurchaseMessage.GetComponentsInChildren<tk2dSprite>(true);
		tk2dTextMesh[] textMeshList = mPurchaseMessage.GetComponentsInChildren<tk2dTextMesh>(true);

		foreach (tk2dSprite sprite in spriteList)
		{
			sprite.SortingOrder += sortingOffset;
		}

		foreach (tk2dTextMesh textMesh in textMeshList)
		{
			textMesh.SortingOrder += sortingOffset;
		}
	}

	private void initializeInfoMessageSortingOrder()
	{
		int sortingOffset = (mCharacterDetailsList.Count + 1) * CharacterButton.sortingOffset;

		// Inactive children are included because setupCharacterInfoMessage has already deactivated
		// mInfoMessage.
		tk2dBaseSprite[] spriteList = mInfoMessage.GetComponentsInChildren<tk2dBaseSprite>(true);
		tk2dTextMesh[] textMeshList = mInfoMessage.GetComponentsInChildren<tk2dTextMesh>(true);

		foreach (tk2dBaseSprite sprite in spriteList)
		{
			sprite.SortingOrder += sortingOffset;
		}

		foreach (tk2dTextMesh textMesh in textMeshList)
		{
			textMesh.SortingOrder += sortingOffset;
		}
	}

    /// <summary>
    /// Before sync, stats are reset. After sync, earned achievements only unlock characters and
    /// never relock any.
    /// </summary>
    private void checkCharacterRelatedAchievementStatus()
    {
        // Check Achievement
        if (!Social.SocialManager.Instance.AchievementManager.AchievementSynced)
        {
            CharacterStats.instance.reset();
        }
        else
        {
            for (int i=0; i<mCharacterDetailsList.Count ; ++i)
            {
                bool unlocked = mCharacterDetailsList[i].checkAchievement();
                if (unlocked)
                    CharacterStats.instance.unlockCharacter(mCharacterDetailsList[i].mCharacterName);
            }
        }
    }

	/// <summary>
	/// Relies on mCharacterButtonList matching mCharacterDetailsList by index, so it must run after
	/// setupCharacterButton.
	/// </summary>
	protected override void onLanguageChanged(LanguageManager languageManager)
	{
		base.onLanguageChanged(languageManager);

		for (int i=0; i<mCharacterDetailsList.Count ; ++i)
		{
			mCharacterButtonList[i].setCharacterName(mCharacterDetailsList[i].displayName);
			mCharacterButtonList[i].onLanguageChanged();
		}
	}

	/// <summary>
	/// Handles snapping, scaling and hotkeys, and only while the menu object is active.
	/// </summary>
	void LateUpdate()
	{
		if (!mCharacterSelectionMenu.activeInHierarchy) return;

		// If last page still navigating, prevent user to touch
		if (mNavigateToTargetCharacter)
		{
			// End navigate from any touch
			if (Input.GetMouseButtonDown(0))
			{
				// Any new touch hands the holder back to the scroll area.
				mNavigateToTargetCharacter = false;
			}
		}

		// Is scrolling, wait for it to stop
		if (!Input.GetMouseButton(0) && mIsScrolling && Mathf.Abs(mScrollableArea.currentSwipeVelocity) < 0.1f)
		{
			mIsScrolling = false;
			// Stop dragging
			mScrollableArea.stopInertia();

			setSelectedCharacterAccordingIndex(mSelectedIndex);
			
		}
		
		// Releasing a touch resumes the easing toward the last target.
		if (Input.GetMouseButtonUp(0))
		{
			if (!mNavigateToTargetCharacter)
				mNavigateToTargetCharacter = true;
		}

		if (mNavigateToTargetCharacter)
		{
			mCharacterHolderTransform.localPosition = Vector3.SmoothDamp(mCharacterHolderTransform.localPosition, mTargetTransformPosition, ref mRefVelocity, mSmoothTime);

			// Stops easing within 0.1 units, so SmoothDamp does not crawl indefinitely.
			if (Vector3.Distance(mCharacterHolderTransform.localPosition, mTargetTransformPosition) < mCloseDistance)
			{
				mNavigateToTargetCharacter = false;
			} 
		}

		// Runs every frame, so the scale follows both the easing and manual drags.
		refreshButtonScale();

		if (mCharacterInfoSlideIn && mCharacterInfoEnabled && Input.GetKeyDown(KeyCode.Escape))
		{
			onCharacterInfoBack();
		}

		// Debug
		if (mCore.currentController == this)
		{
			if (Input.GetKeyDown(KeyCode.R))
			{
				Debug.Log ("Reset Character Stats");
				CharacterStats.instance.reset();
				checkCharacterUnlockedStatus();

				refreshButton();
			}
			if (Input.GetKeyDown(KeyCode.C))
			{
				PlayerManager.instance.addCoin(1024);
				Debug.Log("Force Add 1024 Coins. Current Coin: " + PlayerManager.instance.coin);
			}
		}
	}

	protected override void SetVisible(bool visible)
	{
		mCharacterSelectionMenu.SetActive(visible);

		showTalvirioButton(visible);
		showBackButton(visible);
	}

	/// <summary>
	/// Lock state and buttons are refreshed before the menu is shown. On first entry the pieces
	/// slide in from offset starts. Later entries undo the exit offsets instead: OnMenuExit moves
	/// buttons +600 and this moves them -600, for a net of zero.
	/// </summary>
	public override void OnMenuEnter()
	{
		base.OnMenuEnter();

		checkCharacterUnlockedStatus();
		refreshButton();
		refreshButtonLoginStatus();

		refreshButtonSortingOrder();

		SetVisible(true);

		if (!mIsFirstTime)
		{
			foreach (CharacterButton button in mCharacterButtonList)
			{
				SlideRelativeTo(button.transform, new Vector2(0.0f, -600), mCore.mSlideInDuration, 0.0f, mCore.mEaseType);
			}
			SlideRelativeTo(mTitle.transform, new Vector2(0.0f, -600), mCore.mSlideInDuration, 0.0f, mCore.mEaseType);
			SlideRelativeTo(mCharUnlockButton.transform, new Vector2(0.0f, 200), mCore.mSlideInDuration, 0.0f, mCore.mEaseType);
			SlideRelativeTo(mStartButtonTransform, new Vector2(0.0f, 200), mCore.mSlideInDuration, 0.0f, mCore.mEaseType, true);
		} else
		{
			foreach (CharacterButton button in mCharacterButtonList)
			{
				SlideRelativeFrom(button.transform, new Vector2(0.0f, 600), mCore.mSlideInDuration, 0.0f, mCore.mEaseType);
			}
			SlideRelativeFrom(mTitle.transform, new Vector2(0.0f, 600), mCore.mSlideInDuration, 0.0f, mCore.mEaseType);
			SlideRelativeFrom(mCharUnlockButton.transform, new Vector2(0.0f, -200), mCore.mSlideInDuration, 0.0f, mCore.mEaseType);
			SlideRelativeFrom(mStartButtonTransform, new Vector2(0.0f, -200), mCore.mSlideInDuration, 0.0f, mCore.mEaseType, true);
		}
		
		backButtonSlideIn(false);
		talvirioButtonSlideIn(false);

		// Reopens a purchase panel that was left open (for example by going to the store) once the
		// slide-in has finished; Invoke calls it by name.
		if (mPurchaseMessageSlideIn)
		{
			Invoke("SlideInPurchaseMessage", mCore.mSlideInDuration);
		}

		mIsFirstTime = false;
	}

	/// <summary>
	/// Slides each piece out by the amounts that the later OnMenuEnter reverses.
	/// </summary>
	public override void OnMenuExit()
	{
		base.OnMenuExit();

		foreach (CharacterButton button in mCharacterButtonList)
		{
			SlideRelativeTo(button.transform, new Vector2(0.0f, 600), mCore.mSlideOutDuration, 0.0f, mCore.mEaseType);
		}
		SlideRelativeTo(mTitle.transform, new Vector2(0.0f, 600), mCore.mSlideOutDuration, 0.0f, mCore.mEaseType);
		SlideRelativeTo(mCharUnlockButton.transform, new Vector2(0.0f, -200), mCore.mSlideOutDuration, 0.0f, mCore.mEaseType);
		SlideRelativeTo(mStartButtonTransform, new Vector2(0.0f, -200), mCore.mSlideOutDuration, 0.0f, mCore.mEaseType, true);

		backButtonSlideOut(false);
		talvirioButtonSlideOut(false);
	}

	/// <summary>
	/// For each details entry, this builds a button, sets its lock sprite, portrait, index and
	/// name, hooks its events and adds it to the sizer. After the loop, the sizer lays the buttons
	/// out and the scroll length is set, for example 5 × 200 = 1000.
	/// </summary>
	private void setupCharacterButton()
	{
		for (int i=0; i<mCharacterDetailsList.Count ; ++i)
		{
			CharacterDetails details = mCharacterDetailsList[i];

			GameObject button = Instantiate(mCharacterButtonPrefab) as GameObject;
			// A missing prefab is only logged; the next line still dereferences the result.
			if (button == null)
			{
				Debug.LogError("CharacterSelectionController.characterButtonGO: Prefab not set!");
			}

			Transform buttonTransform = button.transform;
			buttonTransform.parent = mCharacterHolderTransform;
			buttonTransform.localPosition = Vector3.zero;

			CharacterButton characterButton = button.GetComponent<CharacterButton>();
			characterButton.setLocked(details.mIsCharacterLocked);
			if (details.mIsCharacterLocked)
			{
				characterButton.setSpriteByName(details.mCharacterSpriteNameLock);
			} else characterButton.setSpriteByName(details.mCharacterSpriteName);

			if (details.mCharacterPortraitPrefab == null)
			{
				Debug.LogError("CharacterDetails.mCharacterPortraitPrefab: Prefab not set!");
			}
			GameObject portraitGO = Instantiate(details.mCharacterPortraitPrefab) as GameObject;
			characterButton.setPortraitGO(portraitGO);

			// The total count is set before setIndex.
			characterButton.mTotalIndex = mCharacterDetailsList.Count;
			characterButton.setIndex(i);
			characterButton.setCharacterName(details.displayName);

			// CharacterInfo callback
			characterButton.mOnCharacterInfoButtonClicked += onCharacterInfoButtonClicked;

			// InfoButtonOverlayGlow
			if (FirstTimeManager.instance.isFirstTime(details.mCharacterName))
			{
				characterButton.enableInfoOverlayGlow();
			}
			else
				characterButton.disableInfoOverlayGlow();

			characterButton.EvtButtonDown += ButtonDown;
			characterButton.EvtButtonUp += ButtonUp;

			characterButton.EvtFBLoginButtonClicked += FBLoginButtonClicked;
			
			// Fixed-size layout items make the sizer place the buttons mGapsBetweenCharacterButton
			// apart, which matches the per-index holder offset.
			tk2dUILayoutItem layoutItem = new tk2dUILayoutItem();

			layoutItem.gameObj = button;
			layoutItem.layout = characterButton.GetComponent<tk2dUILayout>();
			layoutItem.inLayoutList = true;
			layoutItem.fixedSize = true;
			layoutItem.sizeProportion = 1.0f;

			mButtonHolderContainerSizer.layoutItems.Add(layoutItem);

			mCharacterButtonList.Add(characterButton);
			
		}
		mButtonHolderContainerSizer.Refresh();

		mScrollableArea.ContentLength = mCharacterButtonList.Count * mGapsBetweenCharacterButton;

		// CharacterChanged uses the group's SelectedIndex as a list index, so the toggles found
		// under the holder have to come in button order.
		mToggleButtonGroup.AddNewToggleButtons(mCharacterHolderTransform.GetComponentsInChildren<tk2dUIToggleButton>(true));
	}

	/// <summary>
	/// Scale is based on each button's world x, so x = 0 is treated as the center. With the range
	/// 0–640, a button at 160 gives t = 0.75 and a scale of 0.8 + 0.4 × 0.75 = 1.1; beyond 640 the
	/// scale clamps to 0.8. Only x and y scale, and z is kept at 1.
	/// </summary>
	private void refreshButtonScale()
	{
		foreach (CharacterButton button in mCharacterButtonList)
		{
			float dist = Mathf.Abs(button.transform.position.x);
			dist = Mathf.Clamp(dist, mMinDist, mMaxDist);

			float t = (mMaxDist - dist) / (mMaxDist - mMinDist);
			Vector3 scale = Vector3.Lerp(mScaleMin, mScaleMax, t);
			scale.z = 1.0f;

			button.transform.localScale = scale;
		}
		
	}

	/// <summary>
	/// Each button orders itself relative to the selected index, and the overlay takes the selected
	/// button's overlay order so that it draws with that button.
	/// </summary>
	private void refreshButtonSortingOrder()
	{
		foreach (CharacterButton button in mCharacterButtonList)
		{
			button.refreshSortingOrder(mSelectedIndex);
			button.refreshZPosition(mSelectedIndex);
		}

		CharacterButton characterButton = mCharacterButtonList[mSelectedIndex];
		if (characterButton != null)
		{
			mSelectedCharacterOverlaySprite.SortingOrder = characterButton.mOverlaySortingOrder;
		}
	}

	private void refreshButtonLoginStatus()
	{
		foreach (CharacterButton button in mCharacterButtonList)
		{
			button.refreshFacebookStatus();
		}
	}

	/// <summary>
	/// Without an achievement sync, CharacterStats is reset first. A character named "X" is always
	/// unlocked, and the rest copy their state from CharacterStats before the buttons are redrawn.
	/// </summary>
	private void checkCharacterUnlockedStatus()
	{
		if (!Social.SocialManager.Instance.AchievementManager.AchievementSynced)
		{
			CharacterStats.instance.reset();
		}
		for (int i=0; i<mCharacterDetailsList.Count ; ++i)
		{
			CharacterDetails details = mCharacterDetailsList[i];
			if (details.mCharacterName != "X")
				details.mIsCharacterLocked = CharacterStats.instance.isCharacterLocked(details.mCharacterName);
			else
				details.mIsCharacterLocked = false;
		}
		refreshCharacterButton();
	}

	/// <summary>
	/// Applies the lock flag and matching sprite to each button, and marks only the current index
	/// as selected.
	/// </summary>
	private void refreshCharacterButton()
	{
		for (int i=0; i<mCharacterDetailsList.Count ; ++i)
		{
			CharacterDetails details = mCharacterDetailsList[i];

			mCharacterButtonList[i].setLocked(details.mIsCharacterLocked);
			if (details.mIsCharacterLocked)
			{
				mCharacterButtonList[i].setSpriteByName(details.mCharacterSpriteNameLock);
			} else mCharacterButtonList[i].setSpriteByName(details.mCharacterSpriteName);

			if (mSelectedIndex == i)
			{
				mCharacterButtonList[i].setSelected(true);
			} else mCharacterButtonList[i].setSelected(false);
		}
	}

	/// <summary>
	/// Relative moves of ±300; slideInCharacterInfo and slideOutCharacterInfo call these as a pair,
	/// so they cancel out.
	/// </summary>
	private void slideInTitle()
	{
		SlideRelativeTo(mTitle.transform, new Vector2(0.0f, -300), mCore.mSlideInDuration, 0.0f, mCore.mEaseType);
	}

	private void slideOutTitle()
	{
		SlideRelativeTo(mTitle.transform, new Vector2(0.0f, 300), mCore.mSlideOutDuration, 0.0f, mCore.mEaseType);
	}

	/// <summary>
	/// Disables menu input, opens the panel at the origin and shows the coin indicator. If the
	/// player's coins are below the price, the store button is shown instead of the purchase
	/// button; for example, 500 coins against a price of 800 shows the store button.
	/// </summary>
	public void SlideInPurchaseMessage()
	{
		mIsEnabled = false;

		mPurchaseMessage.SetActive(true);
		HotweenHelper.SlideTo(mPurchaseMessage.transform, new Vector2(0.0f, 0.0f), mCore.mSlideInDuration, EaseType: mCore.mEaseType);

		coreController.showBottomRightCoinIndicator(true);
		coreController.slideInBottomRightCoinIndicator();

		mPurchaseMessageSlideIn = true;

		if (PlayerManager.instance.coin < (mDebugPrice ? 0 : mCharacterDetailsList[mSelectedIndex].mUnlockPrice)){
			purchaseShowGoToStoreButton();
		}
		else
			purchaseShowPurchaseCharacterButton();
	}

	/// <summary>
	/// Returns the panel to its captured y; the callback decides what cleanup happens afterwards.
	/// </summary>
	public void SlideOutPurchaseMessage(TweenDelegate.TweenCallback endTweenCallback = null)
	{
		HotweenHelper.SlideTo(mPurchaseMessage.transform, new Vector2(0.0f,mLockedSpriteOffset), mCore.mSlideInDuration, EaseType: mCore.mEaseType, EndTweenCallback: endTweenCallback);

		coreController.slideOutBottomRightCoinIndicator();

	}

	/// <summary>
	/// The normal close path: re-enables input and fully hides the panel and the coin indicator.
	/// </summary>
	private void endSlideOutPurchaseMessage()
	{
		mIsEnabled = true;

		mPurchaseMessageSlideIn = false;
		mPurchaseMessage.SetActive(false);

		coreController.showBottomRightCoinIndicator(false);
	}

	private void purchaseShowGoToStoreButton()
	{
		mGoToStoreButton.SetActive(true);
		mPurchaseButton.SetActive(false);
	}

	private void purchaseShowPurchaseCharacterButton()
	{
		mGoToStoreButton.SetActive(false);
		mPurchaseButton.SetActive(true);
	}

	/// <summary>
	/// Input stays disabled here; the login controller is entered directly over this one.
	/// </summary>
	private void promptTalvirioFenroRiaLogin()
	{
		Debug.Log ("Prompt TalvirioFenroRia Login");

		mIsEnabled = false;

		mTalvirioFenroRiaLoginController.OnMenuEnter();
	}

	/// <summary>
	/// An out-of-range index becomes 0. The target x is -index × gap, so index 3 with a gap of 200
	/// moves the holder to -600 and puts button 3 at the origin. The choice is also written to
	/// GlobalSettings.
	/// </summary>
	public void setSelectedCharacterAccordingIndex(int index, bool updatePreviousSelected = true)
	{
		if (index < 0 || index >= mCharacterDetailsList.Count) index = 0;
        {
            // Only unlocked buttons have their selected state toggled, for both the previous
            // button and the new one.
            if (!mCharacterDetailsList[mPreviousSelectedIndex].mIsCharacterLocked)
                mCharacterButtonList[mPreviousSelectedIndex].setSelected(false);

        }
		// Passing false keeps the earlier index so that backToPreviousSelectedCharacter can return
		// to it.
		if (updatePreviousSelected)
			mPreviousSelectedIndex = index;

		if (!mCharacterDetailsList[index].mIsCharacterLocked)
			mCharacterButtonList[index].setSelected(true);

		mNavigateToTargetCharacter = true;
		mTargetTransformPosition = new Vector3(index * -mGapsBetweenCharacterButton, 0.0f, 0.0f);

		// The overlay is reparented so it moves and scales with the chosen button.
		mSelectedCharacterOverlay.parent = mCharacterButtonList[index].transform;
		mSelectedCharacterOverlay.localPosition = Vector3.zero;
		mSelectedCharacterOverlay.localScale = Vector3.one;

		mSelectedIndex = index;
		mToggleButtonGroup.SelectedIndex = index;		

		refreshButton();

		refreshButtonSortingOrder();

		GlobalSettings.instance.mCharacterSelected = mCharacterDetailsList[mSelectedIndex].mCharacterName;
	}

	/// <summary>
	/// An unlocked character shows the select button. A locked one shows the unlock button only
	/// when logged in; otherwise the select button appears, and clicking it shakes the login
	/// button.
	/// </summary>
	private void refreshButton()
	{
		if (!mCharacterDetailsList[mSelectedIndex].mIsCharacterLocked)
		{
			showSelectButton();
			
		} else
		{
			if ( Social.SocialManager.Instance.IsLoggedIn )
			{
				showPurchaseButton();
			}
			else
				showSelectButton();
		}
	}

	private void showSelectButton()
	{
		mCharUnlockButton.SetActive(false);
		mCharSelectButton.SetActive(true);
	}

	private void showPurchaseButton()
    {
		mCharUnlockButton.SetActive(true);
		mCharSelectButton.SetActive(false);
	}

	public void setPreviousSelectedIndex(int index)
	{
		mPreviousSelectedIndex = index;
	}

	public void backToPreviousSelectedCharacter()
	{
		setSelectedCharacterAccordingIndex(mPreviousSelectedIndex);
	}

	/// <summary>
	/// Does nothing for an unlocked character or if coins are short. Otherwise it deducts the
	/// price, unlocks the character in memory and in CharacterStats, makes it the fallback
	/// selection and closes the panel.
	/// </summary>
	private void onCharacterPurchaseClicked()
	{
        if (!mCharacterDetailsList[mSelectedIndex].mIsCharacterLocked)
		{
			return;
		}

		if (PlayerManager.instance.coin < (mDebugPrice ? 0 : mCharacterDetailsList[mSelectedIndex].mUnlockPrice))
		{
			Debug.Log("Coin not enough! - " + (mDebugPrice ? 0 : mCharacterDetailsList[mSelectedIndex].mUnlockPrice) + "/" + PlayerManager.instance.coin);
			
			return;
		}

		Debug.Log(mCharacterDetailsList[mSelectedIndex].mCharacterName + " Unlocked!");
		PlayerManager.instance.minusCoin(mDebugPrice ? 0 : mCharacterDetailsList[mSelectedIndex].mUnlockPrice);
		mCharacterDetailsList[mSelectedIndex].mIsCharacterLocked = false;
		CharacterStats.instance.unlockCharacter(mCharacterDetailsList[mSelectedIndex].mCharacterName);
		
		setPreviousSelectedIndex(mSelectedIndex);
		checkCharacterUnlockedStatus();
		refreshButton();

		SlideOutPurchaseMessage(endSlideOutPurchaseMessage);
	}

	private void onCharacterPurchaseBackClicked()
	{
		SlideOutPurchaseMessage(endSlideOutPurchaseMessage);
	}

	/// <summary>
	/// Keeps mPurchaseMessageSlideIn true so that OnMenuEnter reopens the panel after the store,
	/// then switches controllers once the slide-out ends.
	/// </summary>
	private void onCharacterPurchaseGoToStoreClicked()
	{
		SlideOutPurchaseMessage( () =>
                                        {
                                            mPurchaseMessageSlideIn = true;
                                            mPurchaseMessage.SetActive(false);

                                            coreController.showBottomRightCoinIndicator(false);

                                            coreController.ChangeController(mStoreController);
                                        }
                                );
	}

	/// <summary>
	/// The localized text is a format string, with the price passed as its first argument.
	/// </summary>
	private void onCharUnlockButtonClicked()
	{
        if (!coreController.isCurrentControlEnable()) return;

		// Show Unlock Message
		mCharLockedMessage.text = string.Format(LanguageManager.Instance.GetTextValue(mLockedMessage), mDebugPrice ? 0 : mCharacterDetailsList[mSelectedIndex].mUnlockPrice);

		SlideInPurchaseMessage();
	}

	/// <summary>
	/// A locked pick shakes the login button on that character's button instead of continuing. The
	/// three legs go from -10 to rest, out to +10 and back to 0, and run independently of time
	/// scale. An unlocked pick disables input and moves to mNextController.
	/// </summary>
	private void onCharSelectButtonClicked()
	{
		if (!coreController.isCurrentControlEnable()) return;

        if (mCharacterDetailsList[mSelectedIndex].mIsCharacterLocked)
		{
			CharacterButton characterButton = mCharacterButtonList[mSelectedIndex];
			Sequence seq = new Sequence(new SequenceParms()
			                          	.AutoKill(false)
                                 		.UpdateType(UpdateType.TimeScaleIndependentUpdate)
			                         );
			seq.Append( 
			           HOTween.From(
					           		characterButton.mFBLoginButton.transform,
					           		mShakeDuration1,
					             new TweenParms()
					             	.Ease(mShakeEaseType)
					             	.Prop("localPosition", new Vector3(-10.0f, 0.0f, 0.0f))
					             	.UpdateType(UpdateType.TimeScaleIndependentUpdate)
					           )
			          );
			seq.Append( 
			           HOTween.To(
					           		characterButton.mFBLoginButton.transform,
					           		mShakeDuration2,
					             	new TweenParms()
					             	.Ease(mShakeEaseType)
					             	.Prop("localPosition", new Vector3(10.0f, 0.0f, 0.0f))
					             	.UpdateType(UpdateType.TimeScaleIndependentUpdate)
					           	)
			          );
			seq.Append( 
			           HOTween.To(
					           		characterButton.mFBLoginButton.transform,
					           		mShakeDuration3,
					             	new TweenParms()
					             	.Ease(mShakeEaseType)
					             	.Prop("localPosition", new Vector3(0.0f, 0.0f, 0.0f))
					             	.UpdateType(UpdateType.TimeScaleIndependentUpdate)
					           	)
			          );
            seq.Play();


            return;
		}

		isEnabled = false;
		coreController.ChangeController (mNextController);
	}

	/// <summary>
	/// Ignored unless the current controller accepts input; otherwise it makes this controller
	/// current.
	/// </summary>
	private void navigateToThisController()
	{
		if (!coreController.isCurrentControlEnable()) return;

		isEnabled = false;
		coreController.ChangeController(this);
	}

	/// <summary>
	/// Offsets each info element off-screen by the exact amount that slideInCharacterInfo moves it
	/// back: the background up 600, the pictures left 600, the title and paragraphs right 750, and
	/// the instruction down 600. Because the moves are relative, this must run once.
	/// </summary>
	private void setupCharacterInfoMessage()
	{
		// Setup Character Info
		mInfoBGTransform.Translate(new Vector2(0.0f, 600.0f));

		mInfoSprite.transform.Translate(new Vector2(-600.0f, 0.0f));
		mSpriteAnimator.transform.Translate(new Vector2(-600.0f, 0.0f));
		
		mInfoTitle.transform.Translate(new Vector2(750.0f, 0.0f));

		for (int i=0; i<mInfoTransformList.Length ; ++i)
		{
			mInfoDescTextMeshList.Add(mInfoTransformList[i].GetComponentsInChildren<tk2dTextMesh>(true));
			mInfoTransformList[i].transform.Translate(new Vector2(750.0f, 0.0f));
		}

		mInfoTabScreenInstruction.Translate(new Vector2(0.0f, -600.0f));

		mInfoMessage.SetActive(false);
	}

	/// <summary>
	/// Fills the panel for one character, stacks the paragraphs to fit their text, and slides the
	/// panel in. Opening it also clears the first-time glow.
	/// </summary>
	private void onCharacterInfoButtonClicked(int index)
	{
		if (!coreController.isCurrentControlEnable()) return;

		mIsEnabled = false;

		mCharacterInfoIndex = index;
		CharacterDetails details = mCharacterDetailsList[index];

		FirstTimeManager.instance.mark(details.mCharacterName);
		mCharacterButtonList[index].disableInfoOverlayGlow();

		// Setup
		mInfoSprite.SetSprite(details.infoSpriteName);
		mInfoTitle.text = details.displayName;
		mInfoWeaponDesc.text = details.weaponDesc;
		// maxChars is set to the text length so the mesh has room for the whole localized string.
		mInfoWeaponDesc.maxChars = mInfoWeaponDesc.text.Length;
		mInfoSuperDesc.text = details.superDesc;
		mInfoSuperDesc.maxChars = mInfoSuperDesc.text.Length;
		mInfoWeaponRating.SetSprite(details.weaponRatingSpriteName);
		mInfoSuperRating.SetSprite(details.superRatingSpriteName);

		// Each paragraph after the first is placed under the previous one by that paragraph's
		// tallest text plus the gap. For example, if paragraph 0 sits at y 0 with a tallest height
		// of 80 and a gap of 20, paragraph 1 goes to -100.
		for (int i=1; i<mInfoTransformList.Length ; ++i)
		{
			float prevTextHeight = 0.0f;
			foreach(tk2dTextMesh textMesh in mInfoDescTextMeshList[i-1])
			{
				// Height is twice the estimated vertical extent of the current text.
				Bounds bounds = textMesh.GetEstimatedMeshBoundsForString(textMesh.text);
				float height = bounds.extents.y * 2.0f;
				if (height > prevTextHeight)
				{
					prevTextHeight = height;
				}
			}

			
			mInfoTransformList[i].localPosition = mInfoTransformList[i-1].localPosition - new Vector3(0.0f, prevTextHeight + mInfoParagraphGaps, 0.0f);
		}

		slideInCharacterInfo();
	}

	/// <summary>
	/// Runs as a stagger. The background moves at once, the pictures after one slide duration and
	/// the title after two, then each paragraph a further mInfoSlideDelay. With 0.25 and 0.1 and
	/// two paragraphs, these start at 0.6, 0.7, and then the instruction at 0.8, whose end callback
	/// enables the panel.
	/// </summary>
	private void slideInCharacterInfo()
	{
		if (mCharacterInfoSlideIn) return;

		mCharacterInfoSlideIn = true;

		mInfoMessage.SetActive(true);
		mInfoSprite.gameObject.SetActive(true);
		mSpriteAnimator.gameObject.SetActive(false);

		HotweenHelper.FadeIn(mInfoTransparentOverlay, 0.75f, Duration:0.25f);
		HotweenHelper.SlideRelativeTo(mInfoBGTransform, new Vector2(0.0f, -600.0f), mInfoSlideDuration, EaseType: mInfoSlideEaseType);

		HotweenHelper.SlideRelativeTo(mInfoSprite.transform, new Vector2(600.0f, 0.0f), mInfoSlideDuration, mInfoSlideDuration, EaseType: mInfoSlideEaseType);
		HotweenHelper.SlideRelativeTo(mSpriteAnimator.transform, new Vector2(600.0f, 0.0f), mInfoSlideDuration, mInfoSlideDuration, EaseType: mInfoSlideEaseType);

		HotweenHelper.SlideRelativeTo(mInfoTitle.transform, new Vector2(-750.0f, 0.0f), mInfoSlideDuration, 2.0f * mInfoSlideDuration, EaseType: mInfoSlideEaseType);

		float delay = 2.0f * mInfoSlideDuration;
		foreach (Transform t in mInfoTransformList)
		{
			delay += mInfoSlideDelay;
			HotweenHelper.SlideRelativeTo(t, new Vector2(-750.0f, 0.0f), mInfoSlideDuration, delay, EaseType: mInfoSlideEaseType);
		}

		HotweenHelper.SlideRelativeTo(mInfoTabScreenInstruction, new Vector2(0.0f, 600.0f), mInfoSlideDuration, delay+mInfoSlideDelay, EaseType: mInfoSlideEaseType, endTweenCallback: endSlideInCharacterInfo);

		slideOutTitle();
	}

	/// <summary>
	/// Reverses each slide-in offset with no delay. The instruction's tween carries the end
	/// callback, which hides the panel once they finish.
	/// </summary>
	private void slideOutCharacterInfo()
	{
		if (!mCharacterInfoSlideIn) return;

		mCharacterInfoSlideIn = false;

		HotweenHelper.FadeOut(mInfoTransparentOverlay, Duration:0.25f);
		HotweenHelper.SlideRelativeTo(mInfoBGTransform, new Vector2(0.0f, 600.0f), mInfoSlideDuration, EaseType: mInfoSlideEaseType);

		HotweenHelper.SlideRelativeTo(mInfoSprite.transform, new Vector2(-600.0f, 0.0f), mInfoSlideDuration, EaseType: mInfoSlideEaseType);
		HotweenHelper.SlideRelativeTo(mSpriteAnimator.transform, new Vector2(-600.0f, 0.0f), mInfoSlideDuration, EaseType: mInfoSlideEaseType);

		HotweenHelper.SlideRelativeTo(mInfoTitle.transform, new Vector2(750.0f, 0.0f), mInfoSlideDuration, EaseType: mInfoSlideEaseType);

		foreach (Transform t in mInfoTransformList)
		{
			HotweenHelper.SlideRelativeTo(t, new Vector2(750.0f, 0.0f), mInfoSlideDuration, EaseType: mInfoSlideEaseType);
		}

		HotweenHelper.SlideRelativeTo(mInfoTabScreenInstruction, new Vector2(0.0f, -600.0f), mInfoSlideDuration, EaseType: mInfoSlideEaseType, endTweenCallback: endSlideOutCharacterInfo);

		slideInTitle();
	}

	/// <summary>
	/// The cycle starts by name so that endSlideOutCharacterInfo can stop it by name.
	/// </summary>
	void endSlideInCharacterInfo()
	{
		mCharacterInfoEnabled = true;

		mInfoTimer = 0.0f;
		StartCoroutine("switchToShowInfoSpriteAnim");
	}

	void endSlideOutCharacterInfo()
	{
		// This stops only the preview cycle, whose coroutines are started by name for this; the
		// price and login waits keep running.
		StopCoroutine("switchToShowInfoSpriteAnim");
		StopCoroutine("showInfoSpriteAnim");
		StopCoroutine("switchToShowInfoSprite");
		mInfoMessage.SetActive(false);
		mIsEnabled = true;
	}

	/// <summary>
	/// Ignored until the slide-in has finished, and it clears the flag so a second press cannot
	/// start another slide-out.
	/// </summary>
	private void onCharacterInfoBack()
	{
		if (!mCharacterInfoEnabled) return;

		mCharacterInfoEnabled = false;

		slideOutCharacterInfo();
	}

	/// <summary>
	/// After the delay, cross-fades from the still picture to the animator and plays
	/// "&lt;lowercased name&gt;_run" from that character's animation library.
	/// </summary>
	IEnumerator switchToShowInfoSpriteAnim()
	{
		yield return new WaitForSeconds(mShowAnimationDelay);

		mSpriteAnimator.gameObject.SetActive(true);

		HotweenHelper.FadeOut(mInfoSprite, 0.5f, 0.0f, EaseType.EaseInOutQuad);
		HotweenHelper.FadeIn(mSpriteAnimator.GetComponent<tk2dSprite>(), 0.5f, 0.0f,
		                     EaseType.EaseInOutQuad,
		                     endInfoSpriteFadeOff
		                   );

		mSpriteAnimator.Library = mCharacterDetailsList[mCharacterInfoIndex].mSpriteAnimation.GetComponent<tk2dSpriteAnimation>();
		mCurrentAnimName = mCharacterDetailsList[mCharacterInfoIndex].mCharacterName.ToLower() + "_run";
		mSpriteAnimator.Play(mCurrentAnimName);
	}

	/// <summary>
	/// The still picture's colour is restored to white after it is hidden. Then a random attack
	/// wait is set, and the attack loop and the timer to switch back are started.
	/// </summary>
	void endInfoSpriteFadeOff()
	{
		mInfoSprite.gameObject.SetActive(false);
		mInfoSprite.color = Color.white;

		mInfoTimer = Random.Range(mAttackAnimationIntervalMin, mAttackAnimationIntervalMax);
		
		StartCoroutine("showInfoSpriteAnim");
		StartCoroutine("switchToShowInfoSprite");
	}

	/// <summary>
	/// After mShowAnimationDuration, cross-fades back to the still picture; the fade's end callback
	/// restarts the cycle.
	/// </summary>
	IEnumerator switchToShowInfoSprite()
	{
		yield return new WaitForSeconds(mShowAnimationDuration);

		mInfoSprite.gameObject.SetActive(true);

		HotweenHelper.FadeOut(mSpriteAnimator.GetComponent<tk2dSprite>(), 0.5f, 0.0f, EaseType.EaseInOutQuad);
		HotweenHelper.FadeIn(mInfoSprite, 0.5f, 0.0f,
		                     EaseType.EaseInOutQuad,
		                     endInfoSpriteAnimFadeOff
		                   );
	}

	/// <summary>
	/// Stops the attack loop while the picture shows, then repeats the cycle; only
	/// endSlideOutCharacterInfo ends it.
	/// </summary>
	void endInfoSpriteAnimFadeOff()
	{
		mSpriteAnimator.gameObject.SetActive(false);
		StopCoroutine("showInfoSpriteAnim");

		StartCoroutine("switchToShowInfoSpriteAnim");
	}

	/// <summary>
	/// Counts mInfoTimer down each frame and plays the attack when it crosses zero. It then waits
	/// for that animation to stop, returns to run and picks a new random wait.
	/// </summary>
	IEnumerator showInfoSpriteAnim()
	{
		while (true)
		{
			while (mInfoTimer > 0.0f)
			{
				mInfoTimer -= Time.deltaTime;
				if (mInfoTimer <= 0.0f)
				{
					mCurrentAnimName = mCharacterDetailsList[mCharacterInfoIndex].mCharacterName.ToLower() + "_attack";
					if (mCharacterDetailsList[mCharacterInfoIndex].mCharacterName.ToLower() == "aman")
					{
						// The integer Random.Range excludes the top value, so this gives 1 to 3: a
						// 1 keeps "_attack", while 2 or 3 give "_attack_2" or "_attack_3".
						int attackIndex = Random.Range(1, 4);
						if (attackIndex >= 2)
							mCurrentAnimName += "_" + attackIndex;
					}

					mSpriteAnimator.Play(mCurrentAnimName);
				}

				yield return null;
			}

			while (mSpriteAnimator.IsPlaying(mCurrentAnimName))
			{
				yield return null;
			}

			mCurrentAnimName = mCharacterDetailsList[mCharacterInfoIndex].mCharacterName.ToLower() + "_run";
			mSpriteAnimator.Play(mCurrentAnimName);

			mInfoTimer = Random.Range(mAttackAnimationIntervalMin, mAttackAnimationIntervalMax);

			yield return null;
		}

		
	}

	/// <summary>
	/// While input is disabled, the toggle group is forced back to the current index. Taps during a
	/// scroll are ignored, because LateUpdate will snap the selection there.
	/// </summary>
	public void CharacterChanged(tk2dUIToggleButtonGroup item)
	{
		if (!mIsEnabled)
		{
			item.SelectedIndex = mSelectedIndex;
			return;
		}

		if (mIsScrolling) return;

		mCore.mAudioController.PlayButtonSFX();

		mScrollableArea.stopInertia();
		setSelectedCharacterAccordingIndex(item.SelectedIndex);
	}

	// Update the item being selected after scrolling
	public void onScroll(tk2dUIScrollableArea scroll)
	{
		// Picks the button nearest world x = 0; the strict comparison keeps the lower index on
		// ties.
		int index = 0;
		float minDist = float.MaxValue;

		// Finding out the character button which is nearest to the center
		for (int i=0; i<mCharacterButtonList.Count ; ++i)
		{
			float dist = Mathf.Abs(mCharacterButtonList[i].transform.position.x);
			if (dist < minDist)
			{
				minDist = dist;
				index = i;
			}
		}

		setSelectedCharacterAccordingIndex(index);

		// Navigation is switched off so the easing does not fight the drag, and mIsScrolling lets
		// LateUpdate snap once the drag settles.
		mNavigateToTargetCharacter = false;
		mIsScrolling = true;
	}

	/// <summary>
	/// The purchase panel's buttons react only while the panel is open.
	/// </summary>
	public void PurchaseMsgButtonDown(tk2dUIItem item)
	{
		if (!mPurchaseMessageSlideIn) return;

		buttonDownImp(item);
	}

	public void PurchaseMsgButtonUp(tk2dUIItem item)
	{
		if (!mPurchaseMessageSlideIn) return;

		buttonUpImp(item);
	}


    /// <summary>
    /// A coroutine that does nothing when input is disabled. Otherwise it disables input during the
    /// login, whose outcome is written into result, and on success waits for achievements to sync
    /// before refreshing locks.
    /// </summary>
    public IEnumerator FBLoginButtonClicked(tk2dUIItem item)
    {
        if (!mIsEnabled)
        {
            yield break;
        }
        mIsEnabled = false;

        // show progress
        ProgressHandler.instance.showProgress(true);

        Social.FBWrapper.FBRequestResult result= new Social.FBWrapper.FBRequestResult();
        yield return StartCoroutine(Social.SocialManager.Instance.Login(result));

        // hide progress
        ProgressHandler.instance.hideProgress();

        mIsEnabled = true;


        if (result.Success)
        {
            Social.FBWrapper.FBUser user = Social.SocialManager.Instance.FBManager.FBUser;
            Debug.Log("Welcome " + user.Name);

            // if achievement not yet synced, wait until it is finished synced
            yield return StartCoroutine(waitForAchievementSync());
        }
        else
        {
            Debug.Log("Login FAILED!");
            yield break;
        }
    }

    /// <summary>
    /// Polls at each fixed update until achievements are synced. It then refreshes in this order:
    /// login visuals, achievements into CharacterStats, CharacterStats into the details, and
    /// finally the select and unlock buttons.
    /// </summary>
    private IEnumerator waitForAchievementSync()
    {
        ProgressHandler.instance.showProgress(true);
        while (!Social.SocialManager.Instance.AchievementManager.AchievementSynced)
        {
            yield return new WaitForFixedUpdate();
        }
        refreshButtonLoginStatus();
        checkCharacterRelatedAchievementStatus();
        checkCharacterUnlockedStatus();
        refreshButton();

        ProgressHandler.instance.hideProgress();
    }

}
