/*
 * Describes a challenge: a rule, a target, a running value and a coin or gem reward. It is built
 * from explicit values, from a SELDELOR.Challenge, or from a hashtable written by toHashtable.
 * Game stats come in through addValue, isComplete compares the running value with the target, and
 * onCompleteReward pays out through PlayerManager. description picks a localized text key by rule
 * and run mode.
 */
using UnityEngine;
using System.Collections;
using System.Xml.Serialization;
using System;

namespace Social.Challenge
{
	public enum RuleType
	{
		CoinCollected,
		DistanceTravelled,
		EnemiesKilled,
		DestructibleDestroyed
	}
	
	public enum ChallengeType
	{
		Daily,
		Extra
	}
	
	public enum RewardType
	{
		Coin,
		Gems
	}

	[Serializable]
	public class Reward
	{
		public RewardType mType;
		public int mAmount;
		
		public Reward(RewardType type, int amount)
		{
			mType 	= type;
			mAmount	= amount;
		}

		public override string ToString ()
		{
			// base.ToString gives the type name, so a reward of 50 coins reads
			// Social.Challenge.Reward: Coin + 50.
			return base.ToString () + ": " + mType.ToString() + " + " + mAmount.ToString();
		}
	};
	
	[System.Serializable]
	public class ChallengeData
	{
		public int mCurrentValue;
		public int mTargetValue;
		public bool mInOneRun;
		public RuleType mRuleType;
		public ChallengeType mChallengeType;
		public Reward mReward = new Reward(RewardType.Coin,0);
		
		public ChallengeData(ChallengeType challengeType, RuleType ruleType, int targetValue, bool inOneRun, Reward reward)
		{
			mChallengeType	= challengeType;
			mRuleType 		= ruleType;
			mTargetValue 	= targetValue;
			mInOneRun 		= inOneRun;
			mReward 		= reward;
		}

		public ChallengeData(SELDELOR.Challenge challenge, bool isDaily = true, SELDELOR.RandomRewardSet rewardSet = null)
		{
			// Enum.Parse throws if challenge.type matches no RuleType name or number.
			mRuleType 	= (RuleType)System.Enum.Parse(typeof(RuleType), challenge.type);
			mTargetValue = (int) challenge.goal;
			mInOneRun	= isDaily;
			mChallengeType = isDaily ? ChallengeType.Daily : ChallengeType.Extra;
			
			if(rewardSet != null)
			{
				// Each key overwrites the single reward, so only the last key enumerated takes
				// effect; without a rewardSet the reward stays at 0 coins.
				foreach(string key in rewardSet.Keys)
				{
					mReward.mType = (RewardType)System.Enum.Parse(typeof(RewardType), key);
					mReward.mAmount = rewardSet[key];
				}
			}
		}
		
		public ChallengeData(Hashtable hashtable)
		{
			// Convert.ToInt32 accepts any boxed numeric type, such as a long or a double, but
			// inOneRun must hold an actual boxed bool.
			mCurrentValue = System.Convert.ToInt32(hashtable["curValue"]);
			mTargetValue = System.Convert.ToInt32(hashtable["tarValue"]);
			mInOneRun = (bool) hashtable["inOneRun"];
			mChallengeType = (ChallengeType) System.Convert.ToInt32(hashtable["challengeType"]);
			mRuleType =  (RuleType) System.Convert.ToInt32(hashtable["ruleType"]);
			mReward.mType =  (RewardType) System.Convert.ToInt32(hashtable["rewardType"]);
			mReward.mAmount = System.Convert.ToInt32(hashtable["rewardAmount"]);
		}

		
		//description
		private static string[] mDescriptions = new string[]{
			"ChallengeDescriptionCoinCollected",
			"ChallengeDescriptionDistanceTravelled",
			"ChallengeDescriptionEnemiesKilled",
			"ChallengeDescriptionDestructibleDestroyed"
		};		
		
		private static string[] mOneRunString = new string[]{
			string.Empty,
			"_ONERUN"
		};
		
		public string description
		{
			get
			{				
				// mDescriptions is indexed in RuleType order and the bool becomes 0 or 1, so
				// DistanceTravelled in one run gives ChallengeDescriptionDistanceTravelled_ONERUN,
				// whose localized text receives the target at {0}.
				string info = mDescriptions[(int)mRuleType] + mOneRunString[System.Convert.ToInt32(mInOneRun)];				
				return string.Format(LanguageManager.Instance.GetTextValue(info), mTargetValue);
			}
		}
		
		public Hashtable toHashtable()
		{
			Hashtable hashtable = new Hashtable();
			hashtable["curValue"] =  mCurrentValue;
			hashtable["tarValue"] =  mTargetValue;
			hashtable["inOneRun"] =  mInOneRun;
			hashtable["challengeType"] =  (int)mChallengeType;
			hashtable["ruleType"] =  (int)mRuleType;
			hashtable["rewardType"] = (int)mReward.mType;
			hashtable["rewardAmount"] = mReward.mAmount;
			return hashtable;
		}
		
		public void addValue(int coin, int distanceTravelled, int enemiesKilled, int destructibleDestroyed)
		{
			int value = 0;
			if(mRuleType == RuleType.CoinCollected)
			{
				value = coin;
			}
			else if(mRuleType == RuleType.DistanceTravelled)
			{
				value = distanceTravelled;
			}
			else if(mRuleType == RuleType.EnemiesKilled)
			{
				value = enemiesKilled;
			}
			else if(mRuleType == RuleType.DestructibleDestroyed)
			{
				value = destructibleDestroyed;
			}

			// One-run challenges keep only the latest run's value while the others add up: with a
			// target of 500 coins, runs of 200 and then 350 give 350 in the first case and 550 in
			// the second.
			mCurrentValue = mInOneRun ? value : mCurrentValue + value;
		}
		
		public bool isComplete()
		{
			return mCurrentValue >= mTargetValue;
		}
		
		public void onCompleteReward()
		{
			Debug.Log("onCompleteReward: " + mReward.ToString());
			if(mReward.mType == RewardType.Coin)
				PlayerManager.instance.addCoin(mReward.mAmount);
			else if(mReward.mType == RewardType.Gems)
				PlayerManager.instance.addGem(mReward.mAmount);
		}
	};
}
