/*
 * Shows a paged tutorial. mPageList holds one indicator dot per page, and mTextList holds the
 * matching page content. Next and previous wrap around the page count and update the dots. On
 * entry the menu resets to the first page and slides the title and frame in; on exit it slides
 * them up by 600.
 */
using UnityEngine;
using System.Collections.Generic;

public class TutorialMenuController : BaseController {

	public List<tk2dSprite> mPageList;
	public List<GameObject> mTextList;

	public tk2dSprite mPageBase;

	public tk2dSlicedSprite mFrame;
	public tk2dTextMesh mTitle;

	int mCurrentPage;

	public tk2dTextMesh[] mSpecialCaseForLanguageChange;

	public GameObject mChineseFont;
	public GameObject mArialFont;

	public string mSelectIndicator = "Current page dot";
	public string mUnselectIndicator = "Unselected page dot";

	protected override void Awake() {
		base.Awake();
		mIsFirstTime = true;
		SetVisible(false);
		onLanguageChanged(LanguageManager.Instance);
	}

	/// <summary>
	/// Runs from Awake and again on every language change. Whatever the language, the listed labels
	/// get the Chinese font data, a wrap width of 230 and zero spacing.
	/// </summary>
	protected override void onLanguageChanged(LanguageManager languageManager) {
		foreach(tk2dTextMesh textMesh in mSpecialCaseForLanguageChange) {
			textMesh.font = mChineseFont.GetComponent<tk2dFont>().data;
			textMesh.wordWrapWidth = 230;
			textMesh.Spacing = 0;
		}
	}


	protected override void SetVisible(bool visible) {
		mTitle.transform.parent.gameObject.SetActive(visible);
		showTalvirioButton(visible);
		showBackButton(visible);
	}

	public override void OnMenuEnter ()
	{
		base.OnMenuEnter ();
		// Every entry restarts at page 0, and OnMenuExit hides whichever page was last shown.
		mCurrentPage = 0;
		mTextList[mCurrentPage].SetActive(true);
		UpdateTutorialPage();
		SetVisible(true);
		
		if (!mIsFirstTime)
		{
			SlideRelativeTo(mTitle.transform, new Vector2(0, -600), mCore.mSlideInDuration, 0, mCore.mEaseType);			
			SlideRelativeTo(mFrame.transform, new Vector2(0, -600), mCore.mSlideInDuration, 0, mCore.mEaseType);			
	    }
	    else
	    {
			SlideRelativeFrom(mTitle.transform, new Vector2(0, 600), mCore.mSlideInDuration, 0, mCore.mEaseType);			
			SlideRelativeFrom(mFrame.transform, new Vector2(0, 600), mCore.mSlideInDuration, 0, mCore.mEaseType);			
	    }

		talvirioButtonSlideIn(false);
		backButtonSlideIn(true);

		mIsFirstTime = false;
	}

	public override void OnMenuExit ()
	{
		base.OnMenuExit ();
		// mTextList is indexed with the same page number as mPageList, so it needs at least as
		// many entries as there are dots.
		mTextList[mCurrentPage].SetActive(false);

		SlideRelativeTo(mTitle.transform, new Vector2(0, 600), mCore.mSlideOutDuration, 0, mCore.mEaseType);		
		SlideRelativeTo(mFrame.transform, new Vector2(0, 600), mCore.mSlideOutDuration, 0, mCore.mEaseType);		

		talvirioButtonSlideOut(false);
		backButtonSlideOut(true);
	}

	void UpdateTutorialPage()
	{
		for(int i=0; i<mPageList.Count; ++i)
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

		// The page base shows only on pages 0 to 2 and is hidden from the fourth page (index 3)
		// onward.
		if(mCurrentPage >= 3)
		{
			mPageBase.gameObject.SetActive(false);
		}
		else
		{
			mPageBase.gameObject.SetActive(true);
		}
	}
	
	public void NextButtonClicked(tk2dUIItem item)
	{
		mTextList[mCurrentPage].SetActive(false);

		// Wraps past the last dot, e.g. with 5 pages index 4 moves to 0.
		if(++mCurrentPage >= mPageList.Count)
			mCurrentPage = 0;

		mTextList[mCurrentPage].SetActive(true);
		UpdateTutorialPage();
	}

	public void PrevButtonClicked(tk2dUIItem item)
	{
		mTextList[mCurrentPage].SetActive(false);

		// Wraps below zero, e.g. with 5 pages index 0 moves to 4.
		if(--mCurrentPage < 0)
			mCurrentPage = mPageList.Count - 1;

		mTextList[mCurrentPage].SetActive(true);
		UpdateTutorialPage();
	}

	void onTutorialButtonClicked() {
		if(!coreController.isCurrentControlEnable())
			return;
		
		isEnabled = false;
		coreController.ChangeController(this);
	}
}
