/*
 * Drives the main menu screen: its enter and exit slide animations, the button handlers that hand
 * off to other menus, an FB share flow, and a scrolling challenge ticker. The ticker holds two
 * labels inside one container that LateUpdate moves left; when the second label reaches the first
 * label's starting x, the texts shift over and getChallengeMsg supplies the next message. Messages
 * come from copies of SocialManager's challenge lists with completed entries removed. When nothing
 * is left to do, the ticker text becomes a live countdown to the next 06:00.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Social;
using Social.FBWrapper;
using DaldeTec;
using Social.Challenge;

public class MainMenuController : BaseController {
	public string FB_SHARE_TITLE = "Apokalips X: Larian Maut";
	public string FB_SHARE_URL = "http://www.share-site.example/ApokalipsX/LamanUtama.aspx";
	private const float OFFSCREEN_OFFSET_X = 1200f;
	private const float OFFSCREEN_OFFSET_Y = 600f;
	
	public tk2dSprite mGameTitle;
	
	public List<GameObject> mButtonList;
	
	public tk2dUIItem mFBButton;
	
	public tk2dSprite[] mCharacters;
	public float mCharacterSlideInDelayInterval = 0.2f;
	
	public float mChallengeButtonMsgDelay = 2f;
	/// <summary>
	/// Counts up from zero after each ticker reset; scrolling waits until it reaches
	/// mChallengeButtonMsgDelay, which gives a pause before each message moves.
	/// </summary>
	private float mChallengeButtonMsgDelayTimer = 0;
	
	public GameObject mChallengeButtonText;
	
	public GameObject mChallengeButtonMessageGO;
	public tk2dTextMesh mChallengeButtonMessageLabel1;
	public tk2dTextMesh mChallengeButtonMessageLabel2;
	private Transform mChallengeButtonMessageGOTransform;
	private Transform mChallengeButtonMessageLabelTransform1;
	private Transform mChallengeButtonMessageLabelTransform2;
	
	public string mCoinChar = System.Convert.ToChar(164).ToString();
	public string mGemChar = System.Convert.ToChar(182).ToString();
	
	private float mLeftBoundX;
	public float mMessageSpeed = 50f;
	
	/// <summary>
	/// Slot in a four-step cycle: 0 is today's daily challenge, 1 is the next day's reward, 2 is
	/// the next weekly challenge, 3 is that weekly challenge's reward. A value of -1 means the
	/// cycle has been reset and scrolling in LateUpdate is off.
	/// </summary>
	private int mChallengeContentIndex = -1;
	
	private List<ChallengeData> mDailyChallengeList;
	private List<ChallengeData> mWeeklyChallengeList;
	/// <summary>
	/// Position in the filtered weekly list. Slot 2 advances it and slot 3 reuses it, so each
	/// weekly reward follows its own challenge.
	/// </summary>
	private int mWeeklyChallengeIndex = -1;
	
	/// <summary>
	/// Format string with hour, minute and second placeholders, filled in each frame while
	/// mLifeUpdateTime is set.
	/// </summary>
	private string mMenuChallangeMessageBase = string.Empty;
	private bool mLifeUpdateTime = false;
	
	protected override void Awake() {
		base.Awake();
		
		mChallengeButtonMessageGOTransform = mChallengeButtonMessageGO.transform;
		mChallengeButtonMessageLabelTransform1 = mChallengeButtonMessageLabel1.transform;
		mChallengeButtonMessageLabelTransform2 = mChallengeButtonMessageLabel2.transform;
		
		// The label's world x at startup is the left bound: once the second label reaches it, the
		// two labels swap.
		mLeftBoundX = mChallengeButtonMessageLabelTransform1.position.x;
		
		mIsFirstTime = true;
		// The menu starts hidden and is shown only when OnMenuEnter runs.
		SetVisible(false);
	}
	
	private void LateUpdate() {
		// because this gets called even when not in the menu controller, we need to check if this is the current controller
		if(coreController.currentController != this){
			return;	
		}		
		
		// Challenge label
		if(mChallengeContentIndex >= 0) {
			mChallengeButtonMsgDelayTimer += Time.deltaTime;
			if(mChallengeButtonMsgDelayTimer >= mChallengeButtonMsgDelay) {
				updateChallengeButtonText();
			}
		}
		
		if(mLifeUpdateTime) {
			// life update time
			DateTime now = DateTime.Now;
			// Target is 06:00 today, or 06:00 tomorrow once that time has passed. For example, at
			// 22:15:30 the target is tomorrow 06:00, so the difference is 7h 44m 30s. At 04:00 it
			// is today 06:00, a 2h difference.
			DateTime today = DateTime.Now.Date.AddHours(6);
			if(now > today) {
				today = today.AddDays(1);
			}
			// Subtracting the ticks turns the gap, which is always under 24 hours, into a DateTime
			// whose Hour, Minute and Second read as the countdown.
			DateTime difference = today.AddTicks(-now.Ticks);
			string lifeMessage = string.Format(mMenuChallangeMessageBase, difference.Hour, difference.Minute, difference.Second);
			mChallengeButtonMessageLabel1.text = lifeMessage;
			mChallengeButtonMessageLabel2.text = lifeMessage;
		}
	}
	
	protected override void SetVisible(bool visible) {
		mGameTitle.transform.parent.gameObject.SetActive(visible);
		mFBButton.gameObject.SetActive(visible);
		
		showTalvirioButton(visible);	
	}
	
	/// <summary>
	/// Returns true when the back press was used to open the quit popup, and false while the menu
	/// is disabled.
	/// </summary>
	public override bool BackButtonClicked(tk2dUIItem item) {
		if(!mIsEnabled) {
			return false;
		}
		
		mCore.ShowQuitGamePopup();
		
		return true;
	}
	
	public void StartButtonClicked(tk2dUIItem item) {
		if(!mIsEnabled) {
			return;
		}
		
		ButtonClickedCallback(MENU_BUTTON.CHARACTER);
	}
	
	public void ScoreButtonClicked(tk2dUIItem item) {
		if(!mIsEnabled) {
			return;
		}
		
		ButtonClickedCallback(MENU_BUTTON.SCORE);
	}
	
	public void AchievementButtonClicked(tk2dUIItem item) {
		if(!mIsEnabled) {
			return;
		}
		
		ButtonClickedCallback(MENU_BUTTON.ACHIEVEMENT);
	}
	
	public void HelpButtonClicked(tk2dUIItem item) {
		if(!mIsEnabled) {
			return;
		}
		
		ButtonClickedCallback(MENU_BUTTON.HELP);
	}
	
	public void OptionButtonClicked(tk2dUIItem item) {
		if(!mIsEnabled) {
			return;
		}
		
		ButtonClickedCallback(MENU_BUTTON.OPTION);
	}
	
	/// <summary>
	/// Runs as a coroutine. mIsEnabled is cleared for the whole flow, so repeated taps are ignored,
	/// and it is restored on both the login-failure path and after the share.
	/// </summary>
	public IEnumerator FBButtonClicked(tk2dUIItem item) {
		if(!mIsEnabled) {
			yield break;
		}
		
		mIsEnabled = false;
		
		ProgressHandler.instance.showProgress();
		
		FBRequestResult result = new FBRequestResult();
		
		ProgressHandler.instance.hideProgress();
		
		if(!Social.SocialManager.Instance.IsLoggedIn) {
			yield return StartCoroutine( Social.SocialManager.Instance.Login(result));
			if(result.Success) {
				FBUser user = Social.SocialManager.Instance.FBManager.FBUser;
				Debug.Log("Welcome " + user.Name);
				// The same result object is reused for the share, so it is reset after login and
				// the share's outcome is not mixed with the login's.
				result.Reset();
				
				// A fresh login makes challenge data available, so the ticker is rebuilt alongside
				// the share.
				StartCoroutine(initializeChallengeButtonText());
			}
			else {
				Debug.Log("Login FAILED!");
				mIsEnabled = true;
				yield break;
			}
		}
		
		ProgressHandler.instance.showProgress();
		
		string shareDesc = LanguageManager.Instance.GetTextValue("FBShareDesc");
		
		yield return StartCoroutine( Social.SocialManager.Instance.ShareToFB(FB_SHARE_TITLE, shareDesc, FB_SHARE_URL, result));
		
		ProgressHandler.instance.hideProgress();
		mIsEnabled = true;
		if(result.Success) {
			GoogleAnalytics.Instance.trackEvent("Counter", "Shared on FB", string.Empty, -1, true);
			
			Debug.Log("Successfully shared");
		}
		else {
			Debug.Log("Failed to share");
		}
	}
	
	public override void OnMenuEnter() {
		base.OnMenuEnter();
		SetVisible(true);
		
		StartCoroutine(initializeChallengeButtonText());		
		
		// On later entries the elements are still where OnMenuExit left them, so they move back by
		// the opposite offsets. On the first entry they are drawn in from offscreen to their
		// placed positions.
		if(!mIsFirstTime) {
			// slide out
			SlideRelativeTo(mGameTitle.transform, new Vector2(OFFSCREEN_OFFSET_X, 0), mCore.mSlideInDuration, (mCharacters.Length + 1) * mCharacterSlideInDelayInterval, mCore.mEaseType, true);
			SlideRelativeTo(mFBButton.transform, new Vector2(0, -(OFFSCREEN_OFFSET_Y/3)), mCore.mSlideInDuration, 0, mCore.mEaseType, false);
			
			for(int i = 0; i < mCharacters.Length; i++) {
				SlideRelativeTo(mCharacters[i].transform, new Vector2(0, OFFSCREEN_OFFSET_Y), mCore.mSlideInDuration, (i * mCharacterSlideInDelayInterval), mCore.mEaseType, false);
			}
			
		}
		else {
			SlideRelativeFrom(mGameTitle.transform, new Vector2(-OFFSCREEN_OFFSET_X, 0), mCore.mSlideInDuration, (mCharacters.Length + 1) * mCharacterSlideInDelayInterval, mCore.mEaseType, true);
			SlideRelativeFrom(mFBButton.transform, new Vector2(0, (OFFSCREEN_OFFSET_Y/3)), mCore.mSlideInDuration, 0, mCore.mEaseType, false);
			
			for(int i = 0; i < mCharacters.Length; i++) {
				SlideRelativeFrom(mCharacters[i].transform, new Vector2(0, -OFFSCREEN_OFFSET_Y), mCore.mSlideInDuration, (i * mCharacterSlideInDelayInterval), mCore.mEaseType, false);
			}
		}
		
		SlideInButtons();
		
		talvirioButtonSlideIn(false);
		
		// Set after SlideInButtons, which reads this flag to choose its direction.
		mIsFirstTime = false;
	}
	
	public override void OnMenuExit() {
		base.OnMenuExit();
		SlideOutButtons();
		SlideRelativeTo(mGameTitle.transform, new Vector2(-OFFSCREEN_OFFSET_X, 0), mCore.mSlideInDuration, 0, mCore.mEaseType, false);
		SlideRelativeTo(mFBButton.transform, new Vector2(0, (OFFSCREEN_OFFSET_Y/3)), mCore.mSlideInDuration, 0, mCore.mEaseType, false);
		
		for(int i = 0; i < mCharacters.Length; i++) {
			SlideRelativeTo(mCharacters[i].transform, new Vector2(0, -OFFSCREEN_OFFSET_Y), mCore.mSlideOutDuration, 0, mCore.mEaseType, false);
		}
		
		talvirioButtonSlideOut(false);
	}
	
	private void SlideInButtons() {
		for(int i = 0; i < mButtonList.Count; i++) {
			if(!mIsFirstTime) {
				// The offset is 600/1.2 = 500 units, matching the distance SlideOutButtons moves
				// them down.
				SlideRelativeTo(mButtonList[i].transform, new Vector2(0, OFFSCREEN_OFFSET_Y/1.2f), mCore.mSlideInDuration, (i * mCore.mDelayInBetweenButton), mCore.mEaseType, false);
			}
			else {
				SlideRelativeFrom(mButtonList[i].transform, new Vector2(0, -(OFFSCREEN_OFFSET_Y/1.2f)), mCore.mSlideInDuration, (i * mCore.mDelayInBetweenButton), mCore.mEaseType, false);
			}
		}
	}
	
	private void SlideOutButtons() {
		// Buttons leave in reverse order, last in the list first, each delayed one more step. Only
		// the final slide, for the first button, passes true.
		for(int i = 0; i < mButtonList.Count; i++) {
			if(i != mButtonList.Count - 1) {
				SlideRelativeTo(mButtonList[mButtonList.Count - i - 1].transform, new Vector2(0, -(OFFSCREEN_OFFSET_Y/1.2f)), mCore.mSlideOutDuration, (i * mCore.mDelayInBetweenButton), mCore.mEaseType, false);
			}
			else {
				SlideRelativeTo(mButtonList[mButtonList.Count - i - 1].transform, new Vector2(0, -(OFFSCREEN_OFFSET_Y/1.2f)), mCore.mSlideOutDuration, (i * mCore.mDelayInBetweenButton), mCore.mEaseType, true);
			}
		}
	}
	
	private void updateChallengeButtonText() {
		// Moves the container, not the labels, so both labels keep their spacing while scrolling.
		mChallengeButtonMessageGOTransform.Translate(Vector3.left * mMessageSpeed * Time.deltaTime);
		
		if(mChallengeButtonMessageLabelTransform2.position.x <= mLeftBoundX) {
			// The first label takes over the text the second was showing. After the reset below,
			// it sits where the second one was, so the swap is not visible.
			mChallengeButtonMessageLabel1.text = mChallengeButtonMessageLabel2.text;
			mChallengeButtonMessageLabel2.text = getChallengeMsg();
			
			setupBoundForChallengeMessage();
		}
	}
	
	private IEnumerator initializeChallengeButtonText() {
		mChallengeButtonText.SetActive(true);
		// The plain button text is shown until the player is logged in and the challenge update
		// has finished.
		mChallengeButtonMessageGO.SetActive(false);
		
		SocialManager social = SocialManager.Instance;
		if(social == null) {
			yield break;
		}
		
		if(!social.IsLoggedIn) {
			yield break;
		}
		
		// Waits frame by frame so the lists are not copied while they are being refreshed.
		while(SocialManager.Instance.isUpdatingChallenge) {
			yield return null;
		}
		
		mChallengeButtonText.SetActive(false);
		mChallengeButtonMessageGO.SetActive(true);
		
		getIncompleteChallenge();
		
		// Cleared before the messages are built, because getChallengeMsg sets it again only when
		// every challenge is complete.
		mLifeUpdateTime = false;
		
		// Two calls fill the first two consecutive slots of the cycle.
		mChallengeButtonMessageLabel1.text = getChallengeMsg();
		mChallengeButtonMessageLabel2.text = getChallengeMsg();
		
		setupBoundForChallengeMessage();
	}
	
	private void setupBoundForChallengeMessage() {
		Bounds bounds = mChallengeButtonMessageLabel1.GetEstimatedMeshBoundsForString(mChallengeButtonMessageLabel1.text);
		Vector3 pos2Local = mChallengeButtonMessageLabelTransform1.localPosition;
		// extents.x*2 is the text width, so the second label starts 100 units past the end of the
		// first. For example, with a width of 300, it is placed 400 units right of the first
		// label.
		pos2Local += new Vector3(bounds.extents.x * 2, 0, 0) + new Vector3(100, 0, 0);
		mChallengeButtonMessageLabelTransform2.localPosition = pos2Local;
		
		// Returning the container to its origin and the timer to zero restarts the pause and the
		// scroll for the new pair of texts.
		mChallengeButtonMessageGOTransform.localPosition = Vector3.zero;
		mChallengeButtonMsgDelayTimer = 0;
	}
	
	private void getIncompleteChallenge() {
		SocialManager social = SocialManager.Instance;
		
		mDailyChallengeList = new List<ChallengeData>(social.dailyChallengeList);
		mWeeklyChallengeList = new List<ChallengeData>(social.weeklyChallengeList);
		// The ticker starts over on the new lists, so no slot keeps an index into the old ones.
		mChallengeContentIndex = -1;
		mWeeklyChallengeIndex = -1;
		
		// Iterates backwards so RemoveAt does not shift entries that have not been checked yet.
		for(int i = mDailyChallengeList.Count - 1; i >= 0; --i) {
			if(mDailyChallengeList[i].isComplete()) {
				mDailyChallengeList.RemoveAt(i);
			}
		}
		
		for(int i = mWeeklyChallengeList.Count - 1; i >= 0; --i) {
			if(mWeeklyChallengeList[i].isComplete()) {
				mWeeklyChallengeList.RemoveAt(i);
			}
		}
	}
	
	/// <summary>
	/// The default -1 advances the cycle, while any other value shows that slot without advancing.
	/// The skip loops still move the cycle index when a list is empty.
	/// </summary>
	private string getChallengeMsg(int index = -1) {
		SocialManager social = SocialManager.Instance;
		
		if(index == -1) {
			// The index is advanced before the empty check, so the ticker index becomes
			// non-negative even in the all-clear case.
			mChallengeContentIndex = (++mChallengeContentIndex) % 4;
			index = mChallengeContentIndex;
		}
		
		string msg = string.Empty;
		
		if(mDailyChallengeList.Count == 0 && mWeeklyChallengeList.Count == 0) {
			mLifeUpdateTime = true;
			mMenuChallangeMessageBase = LanguageManager.Instance.GetTextValue("MenuChallangeAllClear"); 
			// The all-clear text is returned unformatted here; LateUpdate fills in the countdown
			// while mLifeUpdateTime stays set.
			return mMenuChallangeMessageBase;
		}
		
		// Skips the daily slots when no daily challenge is left. At least one list is non-empty at
		// this point. For example, with no dailies and a cycle index of -1, this goes 0, 1, 2 and
		// lands on the weekly challenge.
		while((index == 0 || index == 1) && mDailyChallengeList.Count == 0) {
			mChallengeContentIndex = (++mChallengeContentIndex) % 4;
			index = mChallengeContentIndex;
		}
		
		// With no weekly challenge left, the cycle wraps from 2 or 3 to 0 via the modulo, and the
		// daily list is non-empty there.
		while((index == 2 || index == 3) && mWeeklyChallengeList.Count == 0) {
			mChallengeContentIndex = (++mChallengeContentIndex) % 4;
			index = mChallengeContentIndex;
		}
		
		if(index == 0) {
			msg = LanguageManager.Instance.GetTextValue("MenuChallengeTodayPrefix") + mDailyChallengeList[0].description;
		}
		else if(index == 1) {
			int currentDay = social.challengeDay;
			int targetDay = currentDay + 1;
			Reward reward = social.getRewardForDay(targetDay);
			string currency = reward.mType == RewardType.Coin ? mCoinChar : mGemChar;
			msg = string.Format(LanguageManager.Instance.GetTextValue("MenuChallengeDailyReward"), targetDay, currency, reward.mAmount.ToString());
		}
		else if(index == 2) {
			// Wraps around the remaining weekly challenges, so with 2 left, successive weekly
			// turns show entries 0, 1, 0, and so on.
			mWeeklyChallengeIndex = (++mWeeklyChallengeIndex) % mWeeklyChallengeList.Count;
			ChallengeData weeklyChallenge = mWeeklyChallengeList[mWeeklyChallengeIndex];
			
			int weeklyChallengeIndex = 0;
			// Finds the challenge's position in the full, unfiltered weekly list so its number
			// stays the same as others complete. If it is not found, the number falls back to 1.
			for(int i = 0; i < social.weeklyChallengeList.Count; ++i) {
				if(social.weeklyChallengeList[i] == weeklyChallenge) {
					weeklyChallengeIndex = i;
				}
			}
			
			msg = string.Format(LanguageManager.Instance.GetTextValue("MenuChallengeWeeklyPrefix"), weeklyChallengeIndex+1) + weeklyChallenge.description;
		}
		else {
			// Uses the entry chosen by the last slot-2 turn. Each reset starts the cycle at -1, so
			// slot 2 is always reached before slot 3.
			ChallengeData weeklyChallenge = mWeeklyChallengeList[mWeeklyChallengeIndex];
				
			int weeklyChallengeIndex = 0;
			for(int i = 0; i < social.weeklyChallengeList.Count; ++i) {
				if(social.weeklyChallengeList[i] == weeklyChallenge) {
					weeklyChallengeIndex = i;
				}
			}
			
			string currency = weeklyChallenge.mReward.mType == RewardType.Coin ? mCoinChar : mGemChar;
			
			msg = string.Format(LanguageManager.Instance.GetTextValue("MenuChallengeWeeklyReward"), weeklyChallengeIndex+1, currency, weeklyChallenge.mReward.mAmount.ToString());
		}
		
		return msg;
	}
}
