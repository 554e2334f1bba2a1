/*
 * Keeps the local achievement list loaded from the achievement XML resource, plus a queue of
 * earned IDs still to be sent to Facebook through SocialManager. Earning an achievement marks the
 * entry and writes the queue to SecuredPlayerPrefs at once. Syncing takes the remote earned list
 * as the truth, keeps queued IDs earned, and then starts uploading the queue. The queue survives
 * restarts because the constructor reloads it from the same key.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Object = UnityEngine.Object;

namespace Social.Achievement
{
	public class AchievementManager
	{
		private const string PENDING_SAVE_KEY = "SELDELOR.PendingUpload";
		private const string ACHIEVEMENT_FILE_NAME = "achievement";
		
		public bool AchievementSynced
		{
			get;
			private set;
		}

		private List<AchievementData> mAchievementList;
		private List<string> mPendingAchievementID = new List<string>();

		public AchievementManager()
		{
			loadAchievements();
			if(SecuredPlayerPrefs.hasKey(PENDING_SAVE_KEY))
			{
				var pendingList = SecuredPlayerPrefs.getArrayList(PENDING_SAVE_KEY);
				foreach(string achievementID in pendingList)
				{
					mPendingAchievementID.Add(achievementID);
				}
			}
		}
		
		//sync facebook achievements with local achievements
		public IEnumerator syncFBAchivements(SocialManager social)
		{
			var result = new FBWrapper.FBRequestResult();
			// If the remote fetch fails, the local earned flags and AchievementSynced stay as they
			// were.
			yield return social.StartCoroutine(social.GetFBEarnedAchievements(result));
			if(result.Success == false)
				yield break;

			var resultSet = social.FBEarnedAchievementIDList;
			// The remote list overwrites the local flags; an achievement still queued for upload
			// stays earned.
			foreach(var data in mAchievementList)
				data.mEarned = resultSet.Contains(data.mId) || mPendingAchievementID.Contains(data.mId);
			
			//If achievement is earned, but not in facebook. Add to facebook!
			social.StartCoroutine(submitPendingAchievementsToFBImpl(social));
			
			// The upload coroutine is started but not awaited, so this flag and the event fire
			// before the uploads finish.
			AchievementSynced = true;
			if(EvtOnFBAchievementSyncFinished != null)
				EvtOnFBAchievementSyncFinished();
		}

		public void desyncFBAchievements()
		{
			AchievementSynced = false;
			foreach(var data in mAchievementList)
				data.mEarned = false;
		}
		
		private IEnumerator submitPendingAchievementsToFBImpl(SocialManager social)
		{
			var result = new FBWrapper.FBRequestResult();
			var count = mPendingAchievementID.Count;
			int i = 0;
			// Each round either lowers count or raises i, so the loop makes at most as many
			// requests as there were IDs at the start; when it ends, count equals the number of
			// IDs that failed.
			while(i < count)
			{
				result.Reset();
				var id = mPendingAchievementID[i];
				yield return social.StartCoroutine(social.SubmitAchievement(id, result));
				if(result.Success)
				{	
					CollectionHelper.FastRemove(mPendingAchievementID, id);
					count--;
				}
				else
				{
					++i;
				}
			}

			// IDs that failed are saved for a later attempt; an empty queue deletes the key, so
			// the constructor loads nothing the next time.
			if(count > 0)
			{
				SecuredPlayerPrefs.setArrayList(PENDING_SAVE_KEY, new ArrayList(mPendingAchievementID));
				SecuredPlayerPrefs.save();
			}
			else
			{
				SecuredPlayerPrefs.deleteKey(PENDING_SAVE_KEY);
				SecuredPlayerPrefs.save();
			}
		}

		public void submitPendingAchievementsToFB()
		{
			SocialManager.Instance.StartCoroutine(submitPendingAchievementsToFBImpl(SocialManager.Instance));
		}

		private IEnumerator earnAchievementImpl(SocialManager social, string id)
		{
			var achievement = GetAchievement(id);
			if(achievement == null)
				yield break;
			achievement.mEarned = true;
			// The ID is queued even if the achievement was already earned, and the queue is saved
			// at once so an earned achievement is still sent after a restart.
			mPendingAchievementID.Add(id);
			SecuredPlayerPrefs.setArrayList(PENDING_SAVE_KEY, new ArrayList(mPendingAchievementID));
			SecuredPlayerPrefs.save();
		}

		public void EarnAchievement(string id)
		{
			var social = SocialManager.Instance;
			social.StartCoroutine(earnAchievementImpl(social, id));
		}
		
		public System.Action EvtOnFBAchievementSyncFinished;
		
		public void loadAchievements()
		{
			var loadedAchievementList = AchievementUtils.LoadAchievementCollection(ACHIEVEMENT_FILE_NAME);
			if(mAchievementList != null)
			{
				int count = loadedAchievementList.Count;
				for(int i=0;i<count;++i)
				{
					// Earned flags carry over by position, from index i of the old list to index i
					// of the reloaded one, so a reload keeps state without a new sync.
					loadedAchievementList[i].mEarned = mAchievementList[i].mEarned;
				}
			}

			mAchievementList = loadedAchievementList;
		}

		private AchievementData GetAchievement(string id)
		{
			for(int i=0;i<mAchievementList.Count;++i)
			{
				if(mAchievementList[i].mId == id)
					return mAchievementList[i];
			}

			return null;
		}
		
		public List<AchievementData> AchievementList
		{
			get{ return mAchievementList; }
		}
	}
}
