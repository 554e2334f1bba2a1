/*
 * Shows a scrollable leaderboard with one mode and one level chosen at a time. GenerateScoreList
 * builds a fixed pool of mLeaderboardCount rows once at Start, and later updates only refill those
 * rows. It also builds one extra copy of the player's row outside the scrolling content, which
 * OnScroll pins to the upper or lower anchor whenever the player's real row leaves that band.
 * UpdateUI(true) hides the list and starts UpdateLeaderboard, which fills rows through
 * UpdateScoreList and then calls UpdateUI(false) to reveal them. mPlayerIndex is shared by these
 * steps, and a value of -1 turns the pinned row off.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ScoreController : BaseController
{
	public tk2dUIItem mFBButton;
	public tk2dSlicedSprite mFBButtonImage;
	public tk2dUIToggleButtonGroup mToggleGroup;
	public List<tk2dTextMesh>		mToggleButtonLabelList;
	public tk2dTextMesh mTitle;
	public GameObject mScrollBar;
	public GameObject mContent;
	public tk2dUIScrollableArea mScrollArea;
	public tk2dUILayoutContainerSizer mContainerSizer;

	public GameObject mItemPrefab;
	
	public float mUpperAnchor = 100f;
	public float mLowerAnchor = 100f;

	public int mLeaderboardCount = 100;
	public int mEmptyLeaderboardCount = 10;
	
	public Color mSelectedTabColor = Color.yellow;
	
	/// <summary>
	/// One entry per pooled row, in rank order; created only in GenerateScoreList, so any method
	/// indexing it needs Start to have run first.
	/// </summary>
	private List<ScoreContent> mScoreList;
	/// <summary>
	/// The pinned copy of the player's row, parented to the scroll area rather than the content, so
	/// scrolling does not move it.
	/// </summary>
	private ScoreContent mAnchoredItem;
	
	private SELDELOR.LeaderboardMode mMode;
	/// <summary>
	/// Row index of the player in mScoreList, or -1 when the player is not listed; the default 2
	/// must stay below mLeaderboardCount.
	/// </summary>
	private int mPlayerIndex = 2;
	
	public string mLevelNamePrefix = "Level";
	public string[] mLevelNames = new string[] { "DestroyedTown", "AbandonedSchool", "DestroyedCity"};
	/// <summary>
	/// Index into mLevelNames; the page buttons set it equal to mCurrentPage, so mPageList and
	/// mLevelNames need matching order and count.
	/// </summary>
	private int mTargetLevelIndex = 0;
	public List<tk2dSprite> mPageList;
	public string mSelectIndicator = "Current page dot";
	public string mUnselectIndicator = "Unselected page dot";
	private int mCurrentPage;
	public tk2dTextMesh mLevelLabel;
	
	protected override void Awake()
	{
		base.Awake();
		mIsFirstTime = true; 
		SetVisible(false);
	}
	
	// Use this for initialization
	void Start ()
	{
		GenerateScoreList();
		UpdateToggleButtonLabelColor(mToggleGroup.SelectedIndex);
		OnScroll(mScrollArea);
		mFBButtonImage.SetSprite("login to facebook button_"+LanguageManager.Instance.language);
		// Passes mLevelNames to InitLocalLeaderboard; UpdateLeaderboard later reads the local
		// board under the same names.
		Social.SocialManager.Instance.InitLocalLeaderboard(mLevelNames);
	}
	
	#region Generate High Scores
	private void GenerateScoreList()
	{
		// Create gameobject and content from prefab (set count = 100)
		mScoreList = new List<ScoreContent>(mLeaderboardCount);
		for(int i=0;i<mLeaderboardCount;i++)
		{
			GameObject newObject = Instantiate(mItemPrefab) as GameObject;

			newObject.transform.parent = mScrollArea.contentContainer.transform;
			newObject.transform.localPosition = Vector3.zero;
			ScoreContent scoreContent = newObject.GetComponent<ScoreContent>();
			if(i == mPlayerIndex)
				scoreContent.SetIsPlayer(true, i+1);
			// Gives every row a fixed name and a random score from 100000 to 99999999 until
			// UpdateScoreList overwrites it.
			scoreContent.SetContent(i+1, "This is a world noobest noobie", Random.Range(100000, 100000000), string.Empty, 20);
			mScoreList.Add(scoreContent);
						
			// assign component to stackLayout item
			tk2dUILayoutItem stackItem = new tk2dUILayoutItem();
			stackItem.gameObj = newObject;
			stackItem.layout = newObject.GetComponent<tk2dUILayout>();
			stackItem.inLayoutList = true;
			stackItem.fixedSize = true;
			stackItem.sizeProportion = 1.0f;
			
			mContainerSizer.layoutItems.Add(stackItem);
		}
		mContainerSizer.Refresh();
		UpdateContentLength(mScoreList.Count);	
		
		// create item to follow the scroll area
		GameObject newGameObject = Instantiate(mItemPrefab, mScoreList[mPlayerIndex].transform.position, Quaternion.identity) as GameObject;
		newGameObject.transform.parent = mScrollArea.transform;
		mAnchoredItem = newGameObject.GetComponent<ScoreContent>();
		mAnchoredItem.SetIsPlayer(true, 0);
		mAnchoredItem.SetIsAnchorItem(true);
		mAnchoredItem.SetContent(mScoreList[mPlayerIndex]);
		// Offsets the copy by -0.1 on z from the rows it overlaps.
		mAnchoredItem.transform.Translate(new Vector3(0,0,-0.1f));
		mAnchoredItem.gameObject.SetActive(false);
	}
	
	private void UpdateContentLength(int totalItems)
	{
		// Scroll length grows linearly with the row count, e.g. 100 rows at a spacing of 60 give
		// 6000.
		mScrollArea.ContentLength = totalItems*mContainerSizer.spacing;
	}
	
	public void SetPlayerIndex(int index)
	{
		mPlayerIndex = index;		
		// The pinned row is hidden first; with an index of -1 it stays hidden, otherwise OnScroll
		// decides again whether to show it.
		mAnchoredItem.gameObject.SetActive(false);
		
		if(index < 0)
			return;
		// reset anchor object
		
		mAnchoredItem.SetContent(mScoreList[index]);	
		OnScroll(mScrollArea);
	}
	#endregion
	
	protected override void SetVisible(bool visible)
	{
		mTitle.transform.parent.gameObject.SetActive(visible);
		showTalvirioButton(visible);
		showBackButton(visible);
	}
	
	public void OnScroll(tk2dUIScrollableArea scroll)
	{
		if(mPlayerIndex < 0)
			return;
		
		// Gives the player's row position inside the scroll area, e.g. a row at -300 in a
		// container moved up to 150 gives -150; with anchors of 100 and -100, -150 is below the
		// lower one, so the copy is pinned there.
		float targetPos = mScoreList[mPlayerIndex].transform.localPosition.y + mScrollArea.contentContainer.transform.localPosition.y;	

		// While the copy is hidden, it is shown at whichever anchor the row has passed; if the row
		// is within the band, nothing changes.
		if(!mAnchoredItem.gameObject.activeInHierarchy)
		{
			if(targetPos > mUpperAnchor)
			{
				Vector3 pos = mAnchoredItem.transform.localPosition;
				pos.y = mUpperAnchor;
				mAnchoredItem.transform.localPosition = pos;
				mAnchoredItem.gameObject.SetActive(true);
			}
			else if(targetPos < mLowerAnchor)
			{
				Vector3 pos = mAnchoredItem.transform.localPosition;
				pos.y = mLowerAnchor;
				mAnchoredItem.transform.localPosition = pos;
				mAnchoredItem.gameObject.SetActive(true);
			}
		}
		else
		{
			// While the copy is visible, it is hidden again once the row comes back inside the
			// band.
			if(targetPos <= mUpperAnchor && targetPos > mLowerAnchor)
			{
				mAnchoredItem.gameObject.SetActive(false);

			}
			else if(targetPos >= mLowerAnchor && targetPos < mUpperAnchor)
			{
				mAnchoredItem.gameObject.SetActive(false);
			}
		}
	}
	
	private void ResetScrollOffset()
	{
		// Returns the scroll to its start; the anchor is hidden first so OnScroll takes the hidden
		// branch and shows it again only if needed.
		mScrollArea.Value = 0f;
		mAnchoredItem.gameObject.SetActive(false);
		OnScroll(mScrollArea);
	}
	
	public override void OnMenuEnter()
	{
		base.OnMenuEnter();
		
		// Label and dots are set before UpdateUI(true) so they match the level being loaded.
		updateLevelLabel();
		updatePageIndicator();
		UpdateUI(true);
		
		SetVisible(true);
		// slide in
		if(!mIsFirstTime)
		{
			SlideRelativeTo(mTitle.transform, new Vector2(0, -600), mCore.mSlideInDuration, 0, mCore.mEaseType);
			SlideRelativeTo(mContent.transform, new Vector2(0, -600), mCore.mSlideInDuration, 0, mCore.mEaseType, true);
		}
		else
		{
			SlideRelativeFrom(mTitle.transform, new Vector2(0, 600), mCore.mSlideInDuration, 0, mCore.mEaseType);
			SlideRelativeFrom(mContent.transform, new Vector2(0, 600), mCore.mSlideInDuration, 0, mCore.mEaseType, true);
		}
		backButtonSlideIn(false);
		talvirioButtonSlideIn(false);
		
		mIsFirstTime = false;
	}
	
	public override void OnMenuExit()
	{
		base.OnMenuExit();
		
		SlideRelativeTo(mTitle.transform, new Vector2(0, 600), mCore.mSlideOutDuration, 0, mCore.mEaseType);
		SlideRelativeTo(mContent.transform, new Vector2(0, 600), mCore.mSlideOutDuration, 0, mCore.mEaseType, true);
		backButtonSlideOut(false);
		talvirioButtonSlideOut(false);
	}
	
	private void SetContentsVisible(bool visible)
	{
		for(int i=0;i<mScoreList.Count;i++)
		{
			mScoreList[i].gameObject.SetActive(visible);
		}
	}
	
	public void UpdateUI(bool updateLeaderboard)
	{
		// Scroll area and bar stay hidden until UpdateUI(false) runs; if a fetch fails, nothing
		// calls it and the list stays hidden.
		mScrollArea.gameObject.SetActive(false);
		mScrollBar.SetActive(false);
		if(updateLeaderboard)
			SetContentsVisible(false);

		// Local boards need no login; any other mode without a login shows only the login button.
		if(Social.SocialManager.Instance.IsLoggedIn || mMode == SELDELOR.LeaderboardMode.LOCAL)
		{
			if(updateLeaderboard)
			{
				mFBButton.gameObject.SetActive(false);
				StartCoroutine(UpdateLeaderboard());
			}
			else
			{
				mScrollBar.SetActive(true);
				mScrollArea.gameObject.SetActive(true);
				ResetScrollOffset();
			}
		}
		else
		{
			mFBButtonImage.SetSprite("login to facebook button_"+LanguageManager.Instance.language);
			mFBButton.gameObject.SetActive(true);
		}	
	}

	private IEnumerator UpdateLeaderboard()
	{
		if(mMode != SELDELOR.LeaderboardMode.LOCAL)
		{
			// Remote fetches ask for at most mLeaderboardCount ranks for the current level, with a
			// progress display while waiting.
			ProgressHandler.instance.showProgress(false);
			Social.FBWrapper.FBRequestResult result = new Social.FBWrapper.FBRequestResult();
			yield return StartCoroutine(Social.SocialManager.Instance.GetLeaderboard(mLevelNames[mTargetLevelIndex], mLeaderboardCount, mMode, result));
			ProgressHandler.instance.hideProgress();
			
			if(result.Success)
			{
				switch(mMode)
				{
				case SELDELOR.LeaderboardMode.GLOBAL:
					UpdateScoreList(Social.SocialManager.Instance.GlobalRankList);
					Debug.Log("Updated Global rank list");
					break;
				case SELDELOR.LeaderboardMode.WEEKLY:
					UpdateScoreList(Social.SocialManager.Instance.WeeklyRankList);
					Debug.Log("Updated Weekly rank list");
					break;
				case SELDELOR.LeaderboardMode.FACEBOOK:
					// Country codes are filled into the rank list before UpdateScoreList copies it
					// into the rows.
					yield return StartCoroutine(updateScoreListForFacebook(Social.SocialManager.Instance.FBRankList));
					UpdateScoreList(Social.SocialManager.Instance.FBRankList);
					Debug.Log("Updated Facebook rank list");
					break;
				}		
				UpdateUI(false);		
			}
			else
			{
				Debug.Log("Failed to retrieve rank list");
			}
		}
		else
		{
			// The local board is read without waiting, so this branch fills and shows the list in
			// a single step.
			List<SELDELOR.PlayerRank> localRankList = Social.SocialManager.Instance.GetLocalLeaderboard(mLevelNames[mTargetLevelIndex]);
			UpdateScoreList(localRankList);
			UpdateUI(false);
			Debug.Log("Updated Local rank list");
		}
	}
	
	private IEnumerator updateScoreListForFacebook(List<SELDELOR.PlayerRank> list)
	{
		// IDs are collected in rank order; the codes returned are written back by position, so the
		// response must keep that order.
		ArrayList fbidList = new ArrayList();
		foreach(SELDELOR.PlayerRank player in list)
		{
			fbidList.Add(player.fb_userid);
		}
		
		// retrieve country name
		SELDELOR.QueryResult queryResult = new SELDELOR.QueryResult();
		yield return StartCoroutine(SELDELOR.LeaderboardQuery.Instance.getFacebookFriendListCountryFlag(fbidList, queryResult));
		if(queryResult.jsonResponse != null)
		{
			ArrayList countryCodeList = (ArrayList)queryResult.jsonResponse;
			int index = 0;
			foreach(string countrycode in countryCodeList)
			{
				list[index++].countryCode = countrycode;
			}
		}
	}

	private void UpdateScoreList(List<SELDELOR.PlayerRank> list)
	{
		int newIndex = -1;
		for(int i=0;i<mScoreList.Count;i++)
		{
			// Ranks fill rows in order; rows past the end of the list are either blank or hidden.
			if(i < list.Count)
			{
				mScoreList[i].SetContent(i+1, list[i].name, 
					list[i].score, list[i].countryCode, 20);
				// A row is marked as the player when its ID equals the logged-in user's ID, but
				// never in local mode; if several match, the last one sets newIndex.
				if(list[i].fb_userid != Social.SocialManager.Instance.UserId || mMode == SELDELOR.LeaderboardMode.LOCAL)
				{
					mScoreList[i].SetIsPlayer(false, i+1);
				}
				else
				{
					mScoreList[i].SetIsPlayer(true, i+1);
					newIndex = i;
				}
				mScoreList[i].gameObject.SetActive(true);
			}
			else
			{
				// Short boards are padded with blank rows using a score of -1, up to
				// mEmptyLeaderboardCount; for example, 3 ranks and a count of 10 give rows 0–2
				// filled, 3–9 blank and 10 onward hidden.
				if(i < mEmptyLeaderboardCount)
				{
					mScoreList[i].SetContent(i+1, string.Empty, -1, string.Empty, 20);
					mScoreList[i].gameObject.SetActive(true);
				}
				else
				{
					mScoreList[i].gameObject.SetActive(false);
				}
			}
		}
		
		int count = list.Count;
		// Scroll length covers at least the padded row count, matching the rows left active above.
		if(count < mEmptyLeaderboardCount) count = mEmptyLeaderboardCount;
		UpdateContentLength(count);
		// newIndex stays -1 when no row matched, which hides the pinned row.
		SetPlayerIndex(newIndex);
	}
	
	public IEnumerator FBLoginButtonClicked(tk2dUIItem item)
	{
		if(!mIsEnabled) yield break;
		// mIsEnabled is cleared during login, so this handler and the others that check it ignore
		// input until the login coroutine finishes.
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
			// A successful login reloads the board for the current mode.
			UpdateUI(true);
		}
		else
		{
			Debug.Log("Login FAILED!");
		}
	}
	
	#region Toggle Button
	private void UpdateToggleButtonLabelColor(int selectedIndex)
	{
		for(int i=0;i<mToggleButtonLabelList.Count;i++)
		{
			if( i != selectedIndex)
			{
				mToggleButtonLabelList[i].color = Color.white;
			}
			else
			{
				mToggleButtonLabelList[i].color = mSelectedTabColor;
			}
		}
	}
	
	/// <summary>
	/// Tab index to mode follows the order noted below; an unknown index keeps the previous mode.
	/// </summary>
	public void LeaderboardChanged(tk2dUIToggleButtonGroup group)
    {
		if(!mIsEnabled) return;
		// 0 = global 1 = weekly 2 = facebook 3 = local
		switch(group.SelectedIndex)
		{
			case 0:
				mMode = SELDELOR.LeaderboardMode.GLOBAL;
				break;
			case 1:
				mMode = SELDELOR.LeaderboardMode.WEEKLY;
				break;
			case 2:
				mMode = SELDELOR.LeaderboardMode.FACEBOOK;
				break;
			case 3:
				mMode = SELDELOR.LeaderboardMode.LOCAL;
				break;
			default:
				break;	
			
		}
		
		if(mIsEnabled)
		{
			UpdateToggleButtonLabelColor(group.SelectedIndex);
			mCore.mAudioController.PlayButtonSFX();
		}
		
		// Reloads only while the panel is visible; otherwise OnMenuEnter loads the board later.
		if(mTitle.transform.parent.gameObject.activeInHierarchy)
		{
			UpdateUI(true);
		}
    }
	#endregion
	
	#region button callback
	private void onPrevButtonPressed()
	{
		mCurrentPage--;
		// Wraps to the last page, e.g. with 3 dots, going back from page 0 lands on page 2.
		if(mCurrentPage < 0)
		{
			mCurrentPage = mPageList.Count - 1;
		}
			
		mTargetLevelIndex = mCurrentPage;
		
		updateLevelLabel();
		updatePageIndicator();
		updateLevel();
		
	}
	
	private void onNextButtonPressed()
	{
		mCurrentPage++;
		// Wraps past the last page to 0.
		if(mCurrentPage >= mPageList.Count)
		{
			mCurrentPage = 0;
		}
		
		mTargetLevelIndex = mCurrentPage;
		
		updateLevelLabel();
		updatePageIndicator();
		updateLevel();
	}
	#endregion
	
	private void updateLevelLabel()
	{
		mLevelLabel.text = LanguageManager.Instance.GetTextValue(mLevelNamePrefix + 
								mLevelNames[mTargetLevelIndex]);
	}
	
	private void updateLevel()
	{
		// Same visibility check as LeaderboardChanged, so a level change while hidden waits for
		// OnMenuEnter.
		if(mTitle.transform.parent.gameObject.activeInHierarchy)
		{
			UpdateUI(true);
		}
	}
	
	private void updatePageIndicator()
	{
		for(int i=0;i<mPageList.Count;i++)
		{
			if(i == mCurrentPage)
			{
				mPageList[i].SetSprite(mSelectIndicator);
			}
			else
			{
				mPageList[i].SetSprite(mUnselectIndicator);
			}
		}
	}

}
