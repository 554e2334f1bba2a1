/*
 * Runs a game-mode screen with a toggle group, a title and a start button that slide in and out
 * vertically. The chosen toggle index is stored in mGameMode. The start action uses the core's
 * ChangeController to hand control to mController1 for mode 0 or to mController2 otherwise.
 */
using UnityEngine;

public class GameModeController : BaseController {
	
	public GameObject mGameModeMenu;
	public Transform mSelectedOverlay;
	
	public Transform mButtonHolderTransform;
	public Transform mStartButtonTransform;
	public Transform mTitleTransform;
	
	private int mGameMode;
	
	public BaseController mController1;
	public BaseController mController2;
	
	void Start()
	{
		// Registers the core's TransitionDidFinish, so the end of this screen's transition enters
		// whichever screen is current.
		TransitionDidFinishCallback += coreController.TransitionDidFinish;
		
		SetVisible(false);
	}
	
	void LateUpdate()
	{
	}
	
	//============================================================
	// BaseController implementation.
	//============================================================
	
	protected override void SetVisible(bool visible) {
		mGameModeMenu.SetActive(visible);
		
		showBackButton(visible);
	}
	
	public override void OnMenuEnter()
	{
		base.OnMenuEnter();
			
		SetVisible(true);
		
		// Return visits slide the parts back by the opposite of OnMenuExit's offsets (holder and
		// title 600 down, start button 250 up). The first visit uses SlideRelativeFrom with the
		// same offsets as OnMenuExit.
		if(mIsFirstTime == false)
		{
			SlideRelativeTo(mButtonHolderTransform, new Vector2(0.0f, -600.0f),
					mCore.mSlideInDuration, 0.0f, mCore.mEaseType);
			
			SlideRelativeTo(mTitleTransform, new Vector2(0.0f, -600.0f),
					mCore.mSlideInDuration, 0.0f, mCore.mEaseType);
			
			SlideRelativeTo(mStartButtonTransform, new Vector2(0.0f, 250.0f),
					mCore.mSlideInDuration, 0.0f, mCore.mEaseType);
		}
		else
		{
			mIsFirstTime = false;
			
			SlideRelativeFrom(mButtonHolderTransform, new Vector2(0.0f, 600.0f),
					mCore.mSlideInDuration, 0.0f, mCore.mEaseType);
			
			SlideRelativeFrom(mTitleTransform, new Vector2(0.0f, 600.0f),
					mCore.mSlideInDuration, 0.0f, mCore.mEaseType);
			
			SlideRelativeFrom(mStartButtonTransform, new Vector2(0.0f, -250.0f),
					mCore.mSlideInDuration, 0.0f, mCore.mEaseType);
		}

		backButtonSlideIn(true);
	}
	
	public override void OnMenuExit()
	{
		base.OnMenuExit();
		
		SlideRelativeTo(mButtonHolderTransform, new Vector2(0.0f, 600.0f),
				mCore.mSlideInDuration, 0.0f, mCore.mEaseType);
		
		SlideRelativeTo(mTitleTransform, new Vector2(0.0f, 600.0f),
				mCore.mSlideInDuration, 0.0f, mCore.mEaseType);
		
		SlideRelativeTo(mStartButtonTransform, new Vector2(0.0f, -250.0f),
				mCore.mSlideInDuration, 0.0f, mCore.mEaseType);

		backButtonSlideOut(true);
	}
	
	//============================================================
	// Call back functions.
	//============================================================
	
	private void onGameModeChanged(tk2dUIToggleButtonGroup item)
	{
		// While disabled, the toggle group is forced back to the stored mode, so a tap during a
		// transition changes nothing.
		if(isEnabled == false)
		{
			item.SelectedIndex = mGameMode;
			return;
		}
		
		mCore.mAudioController.PlayButtonSFX();
		
		mGameMode = item.SelectedIndex;
		
		// Re-parenting the highlight and resetting its local position and scale places it exactly
		// on the selected button.
		mSelectedOverlay.parent = item.SelectedToggleButton.transform;
		mSelectedOverlay.localPosition = Vector3.zero;
		mSelectedOverlay.localScale = Vector3.one;
	}
	
	private void onButtonClicked()
	{
		if(coreController.isCurrentControlEnable() == false)
			return;
		
		// Any mode other than 0 goes to mController2.
		if(mGameMode == 0)
		{
			coreController.ChangeController(mController1);
		}
		else
		{
			coreController.ChangeController(mController2);
		}
	}
	
	private void onGameModeSelectButtonClick()
	{
		if(coreController.isCurrentControlEnable() == false)
			return;
		
		// Disabling first stops a second tap; ChangeController then pushes the current screen and
		// makes this one current.
		isEnabled = false;
		coreController.ChangeController(this);
	}
}
