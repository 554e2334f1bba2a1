/*
 * Draws one day slot of the daily challenge calendar. A completed day shows the completed marker,
 * a hidden day shows the unknown frame, and any other day shows its reward sprite and amount.
 * setData stores the data and redraws, and refresh can be called again after the data changes.
 */
using UnityEngine;
using LitJson;
using Holoville.HOTween;
using Holoville.HOTween.Plugins.Core;
using Holoville.HOTween.Core.Easing;

public class DailyChallengeItem : MonoBehaviour
{
	private const string mDayKeyword = "Day";
	public tk2dTextMesh mDay;
	public GameObject mRewardGO;
	public tk2dSprite mRewardSprite;
	public tk2dTextMesh mRewardAmount;
	public GameObject mCompletedGO;
	public tk2dSprite mFrameSprite;
	
	public ChallengeController.DailyChallengeItemData mData;
	public void setData(ChallengeController.DailyChallengeItemData data)
	{
		mData = data;
		refresh();
	}
	
	public void refresh()
	{
		// Completion is checked first, so it takes precedence over mIsQuestionMark.
		if(mData.mIsCompleted)
		{
			mCompletedGO.SetActive(true);
			mRewardGO.SetActive(false);
			mFrameSprite.SetSprite("Day " + mData.mDay);
		}
		else if(mData.mIsQuestionMark)
		{
			mCompletedGO.SetActive(false);
			mRewardGO.SetActive(false);
			mFrameSprite.SetSprite("daily_reward_unknown");
		}
		else
		{
			mCompletedGO.SetActive(false);
			mRewardGO.SetActive(true);
			mRewardSprite.SetSprite(mData.mRewardSpriteName);
			// Group separators, no decimals: 12500 becomes "12,500" under a culture that uses
			// commas.
			mRewardAmount.text = mData.mRewardAmount.ToString("#,0");

			mFrameSprite.SetSprite("Day " + mData.mDay);
		}
		
		// The localized "Day" text is the format string, and the day number fills its {0} slot.
		mDay.text = string.Format(LanguageManager.Instance.GetTextValue(mDayKeyword), mData.mDay);
	}
}
