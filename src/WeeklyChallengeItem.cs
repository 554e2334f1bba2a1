/*
 * Shows one weekly challenge: a reward icon and amount, a title, a progress bar, and a frame
 * chosen by the reward's type and size. setData stores the data and redraws; refresh redraws from
 * the stored data.
 */
using UnityEngine;

public class WeeklyChallengeItem : MonoBehaviour
{	
	public tk2dSprite mRewardSprite;
	public tk2dTextMesh mRewardAmount;
	public tk2dTextMesh mChallengeTitle;
	public tk2dClippedSprite mBarClippedSprite;
	public tk2dTextMesh mBarText;
	public tk2dSprite mFrameSprite;
	
	public ChallengeController.WeeklyChallengeItemData mData;
	
	public void setData(ChallengeController.WeeklyChallengeItemData data)
	{
		mData = data;
		refresh();
	}
	
	public void refresh()
	{
		mRewardSprite.SetSprite(mData.mRewardSpriteName);
		mRewardAmount.text = mData.mRewardAmount.ToString("#,0");
		
		mChallengeTitle.text = mData.mChallengeTitle;
		
		// The cast truncates, so 4.9 shows as 4.
		int progress = (int)mData.mProgress;
		progress = Mathf.Min(progress, (int)mData.mMax);
		mBarText.text = progress.ToString("#,0");
		// The bar fills by the ratio of progress to max, so 3 of 12 clips at 0.25.
		mBarClippedSprite.clipTopRight = new Vector2(mData.mProgress/mData.mMax, 1.0f);
		
		// The frame is weekly_reward_coin, weekly_reward_coins for 5000 coins or more, or
		// weekly_reward_gems for any other reward type.
		string frame = "weekly_reward_";
		if(mData.mRewardType == Social.Challenge.RewardType.Coin)
		{
			frame += "coin";
			if(mData.mRewardAmount >= 5000)
			{
				frame += "s";
			}
		}
		else
		{
			frame += "gems";
		}
		
		mFrameSprite.SetSprite(frame);
	}
}
