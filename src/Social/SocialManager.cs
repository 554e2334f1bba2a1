/*
 * Fronts Facebook login and sharing, achievements, daily and weekly challenges, online
 * leaderboards and a local leaderboard through one MonoBehaviour singleton that persists across
 * scene loads. Awake builds the helper managers and starts Facebook initialisation, and Start then
 * pulls global settings from the server. Most online calls first check the Facebook login, then
 * server registration through CheckUserRegistrationStatus, which caches a positive answer until
 * Logout. Results come back by filling in the FBRequestResult or QueryResult the caller passes in,
 * so callers must wait for the coroutine before reading them. A successful share raises
 * EvtFBShare, which Awake wires to the share reward, given once per server-time day starting at
 * 06:00.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using Social.Achievement;
using Social.FBWrapper;
using Social.Challenge;

namespace Social
{
    public class SocialManager : MonoBehaviour {

        /*	 * Event		 */
        public event Action EvtFBLogin;

        public event Action EvtFBLogout;

        public event Action EvtFBShare;

		/// <summary>
		/// Invoked only by InitFB, when a session already exists at startup; an interactive Login
		/// raises EvtFBLogin instead.
		/// </summary>
		public Action FBSessionFoundCallback;
		
		/// <summary>
		/// Created in Awake; every challenge property and method below dereferences it, so none of
		/// them may be used before Awake has run.
		/// </summary>
		private ChallengeManager mChallengeManager;
		
		/*	 * Challenge	*/
		public bool finishedCheckedServer {
			get { return mChallengeManager.mCheckedServer; }
		}
		
		public bool isChallengeManagerCheckingServer {
			get { return mChallengeManager.mIsCheckingServer; }
		}
		
		public bool isUpdatingChallenge {
			get { return mChallengeManager.isUpdatingChallenge; }
		}
		
		public int baseDailyChallengeReward {
			get { return mChallengeManager.mBaseDailyChallengeReward; }
		}
		
		public float dailyChallengeRewardRate {
			get { return mChallengeManager.mDailyChallengeRewardRate; }
		}
		
		public List<ChallengeData> dailyChallengeList {
			get { return mChallengeManager.mDailyList; }
		}
		
		public List<ChallengeData> weeklyChallengeList {
			get { return mChallengeManager.mWeeklyList; }
		}
		
		public int challengeDay {
			get { return mChallengeManager.day; }
		}
		
		/// <summary>
		/// ChallengeManager is created with new, so its coroutine is started here on this
		/// MonoBehaviour, and the caller can yield on the whole update.
		/// </summary>
		public IEnumerator updateChallenge() {
			yield return StartCoroutine (mChallengeManager.updateChallenge());
		}
		
		/// <summary>
		/// Gates FBShareReward: when false, a successful share still raises EvtFBShare but grants
		/// nothing.
		/// </summary>
		public bool mFBShareRewardEnable;
		
		/// <summary>
		/// Defaults to 5 gems; FBShareRewardImp pays any type other than Gems as coins.
		/// </summary>
		public Reward mFBShareReward = new Reward (RewardType.Gems, 5);
		
		public void onValidate(bool isEndGame) {
			mChallengeManager.onValidate(isEndGame);
		}
		
		public Reward getRewardForDay(int day) {
			return mChallengeManager.getDailyRewardForDay(day);
		}
		
		public void forceNextDay(bool isSunday = false) {
			mChallengeManager.forceNextDay(isSunday);
		}
		
		public void forceDailyComplete() {
			mChallengeManager.forceCompleteDailyChallenge();
		}
		
		public void forceWeeklyComplete() {
			mChallengeManager.forceCompleteWeeklyChallenge();
		}
		
		/// <summary>
		/// Fills the passed result; FBShareRewardImp checks its timeSetFromServer before trusting
		/// now.
		/// </summary>
		public IEnumerator getServerDateTime(SELDELOR.ServerDateTimeResult serverDateTimeResult) {
			yield return StartCoroutine (SELDELOR.ChallengesQuery.Instance.getTimeStamp(serverDateTimeResult));
		}
		
		public void updateGlobalSettings() {
			StartCoroutine (updateGlobalSettingsImp());
		}
		
		/// <summary>
		/// Fetches settings for FBManager.AppId and hands the response, cast to a Hashtable, to
		/// GlobalSettings.
		/// </summary>
		private IEnumerator updateGlobalSettingsImp() {
			SELDELOR.QueryResult result = new SELDELOR.QueryResult();
			yield return StartCoroutine (SELDELOR.GlobalSettingsQuery.Instance.getGlobalSettings(FBManager.AppId, result));
			Hashtable response = (Hashtable)result.jsonResponse;
			GlobalSettings.instance.setGlobalSettingsFromQuery(response);
		}
		
		/// <summary>
		/// A second copy destroys its own GameObject and returns before building any managers, so
		/// the first instance keeps its state and its single EvtFBShare subscription across scenes.
		/// </summary>
		private void Awake() {
			if (Instance) {
				Destroy(gameObject);
				return;
			}
			DontDestroyOnLoad(gameObject);
			Instance = this;
			
			mFBManager = new FBManager();
			StartCoroutine (InitFB());
			EvtFBShare += FBShareReward;
			
			mAchievementManager = new AchievementManager();
			mChallengeManager = new ChallengeManager();
			
			mGlobalRankList = new List<SELDELOR.PlayerRank>();
			mWeeklyRankList = new List<SELDELOR.PlayerRank>();
			mFBRankList = new List<SELDELOR.PlayerRank>();
			
			// Reads mLocalLeaderboardCount at Awake, so a value set from the inspector applies but
			// a later change does not.
			mLocalLeaderboard = new LocalLeaderboard(mLocalLeaderboardCount);
		}
		
		void Start() {
			updateGlobalSettings();
		}
		
		public int mLocalLeaderboardCount = 10;
		
		LocalLeaderboard mLocalLeaderboard;
		
		/// <summary>
		/// Seeds placeholder data only when the local leaderboard says a new JSON file is needed;
		/// each level gets ten "-" entries scoring 0, 100, … 900, so two levels give twenty
		/// entries, and the result is saved at once.
		/// </summary>
		public void InitLocalLeaderboard(string[] levelNames) {
			if (mLocalLeaderboard == null || !mLocalLeaderboard.shouldCreateNewJson())
				return;
			
			Debug.Log ("Initializing dummy data in Local Leaderboard");
			foreach (string level in levelNames) {
				for (int i = 0; i < 10; ++i) {
					mLocalLeaderboard.AddNewScore (level, i * 100, "-");
				}
			}
			
			SaveLocalLeaderboard ();
		}
		
		/// <summary>
		/// When init succeeds and a session already exists, syncs achievements without waiting,
		/// hands the app-friend list to the leaderboard query and then calls
		/// FBSessionFoundCallback; the friend list is passed on whether or not the friend request
		/// succeeded.
		/// </summary>
		IEnumerator InitFB() {
			FBRequestResult result = new FBRequestResult();
			yield return StartCoroutine( mFBManager.InitFB(result));
			
			if (result.Success) {
				Debug.Log("Init FB successfully");
				if (FB.IsLoggedIn) {
					StartCoroutine(AchievementManager.syncFBAchivements(this));
					
					result.Reset();
					List<string> friendList = new List<string>();
					yield return StartCoroutine (mFBManager.GetAppFriendCount(result, friendList));
					SELDELOR.LeaderboardQuery.Instance.setFriendList(friendList);
					
					if (FBSessionFoundCallback != null) FBSessionFoundCallback();
				}				
			}
			else {
				Debug.Log("Failed to init FB");
			}
		}
		
		void OnEnable() {
			
		}
		
		public static SocialManager Instance { get; private set; }

		/*	 * FB Manager	 */
		private FBManager mFBManager;

		/// <summary>
		/// Set true only by CheckUserRegistrationStatus and cleared only by Logout, so the server
		/// registration check runs at most once per login while it succeeds.
		/// </summary>
		private bool mIsRegistered;

		public bool IsLoggedIn {
			get { return mFBManager.IsLoggedIn; }
		}

		public string UserId {
			get { return mFBManager.UserId; }
		}
		
		public FBManager FBManager {
			get { return mFBManager; }
		}

		public HashSet<string> FBEarnedAchievementIDList {
			get { return mFBManager.EarnedAchievementIDList; }
		}

		/*	 * Achievement	 */
		public List<AchievementData> AchievementList {
			get { return mAchievementManager.AchievementList; }
		}

		private AchievementManager mAchievementManager;

		public AchievementManager AchievementManager {
			get { return mAchievementManager; }
		}
		
		/* * Leaderboard */
		List<SELDELOR.PlayerRank> mGlobalRankList;
		
		List<SELDELOR.PlayerRank> mWeeklyRankList;
		
		List<SELDELOR.PlayerRank> mFBRankList;
		
		public List<SELDELOR.PlayerRank> GlobalRankList {
			get { return mGlobalRankList; }
		}
		
		public List<SELDELOR.PlayerRank> WeeklyRankList {
			get { return mWeeklyRankList; }
		}
		
		public List<SELDELOR.PlayerRank> FBRankList {
			get { return mFBRankList; }
		}

		/// <summary>
		/// Chains login, permission fetch, GetMe, server registration and friend-list fetch,
		/// resetting res between steps; any failure after login logs Facebook out again, and a
		/// registration failure reports DB_FAILED_REG. On the full path res ends holding the friend
		/// request's outcome while EvtFBLogin fires regardless.
		/// </summary>
		public IEnumerator Login(FBRequestResult res) {
			yield return StartCoroutine (mFBManager.LoginFB(res, FBManager.DEFAULT_PERMISSIONS));
			
			if (res.Success) {
				res.Reset();
				yield return StartCoroutine( mFBManager.GetPermissionDictionary(res));
				if (res.Success) {
					res.Reset();
					yield return StartCoroutine(mFBManager.GetMe(res));
					
					if (res.Success) {
						SELDELOR.QueryResult queryResult = new SELDELOR.QueryResult();
						yield return StartCoroutine( CheckUserRegistrationStatus(queryResult));
						if (mIsRegistered) {
							StartCoroutine(AchievementManager.syncFBAchivements(this));
							
							res.Reset();
							List<string> friendList = new List<string>();
							yield return StartCoroutine (mFBManager.GetAppFriendCount(res, friendList));
							SELDELOR.LeaderboardQuery.Instance.setFriendList(friendList);
							
							if (EvtFBLogin != null) EvtFBLogin();
						} else {
							res.Success = false;
							res.ErrorMessage = FBError.DB_FAILED_REG;
							mFBManager.LogoutFB();
						}
					} else {
						Debug.Log( "GetMe Failed! - " + res.ErrorMessage );
                    	res.Success = false;
                    	mFBManager.LogoutFB();
					}
                	
	            } else {
	            	Debug.Log( "GetPermissionDictionary Failed! - " + res.ErrorMessage );
                	res.Success = false;
                	mFBManager.LogoutFB();
	            }
			} else {
	            Debug.Log("Login Failed! - " + res.ErrorMessage );
				yield return null;
	        }
		}

		/// <summary>
		/// Clearing mIsRegistered first makes the next login ask the server again.
		/// </summary>
		public void Logout() {
			mIsRegistered = false;
			AchievementManager.desyncFBAchievements();
            mFBManager.LogoutFB();
			if (EvtFBLogout != null) EvtFBLogout();
		}
		
		public void SaveLocalLeaderboard() {
			mLocalLeaderboard.Save();
		}
		
		public void AddNewLocalScore(string level, int score, string name) {
			mLocalLeaderboard.AddNewScore(level, score, name);
		}
		
		/// <summary>
		/// Adds every entry but does not save; SaveLocalLeaderboard must follow for the scores to
		/// persist.
		/// </summary>
		public void InitLocalLeaderboard(string level, List<SELDELOR.PlayerRank> initList) {
			for (int i = 0; i < initList.Count; ++i) {
				mLocalLeaderboard.AddNewScore (level, initList[i].score, initList[i].name);
			}
		}
		
		/// <summary>
		/// GetFBEarnedAchievements, GetFBAchievements and SubmitAchievement all report
		/// NOT_LOGGED_IN without any Facebook call when no session exists.
		/// </summary>
		public IEnumerator GetFBEarnedAchievements( FBRequestResult res ) {
            if (mFBManager.IsLoggedIn) {
                yield return StartCoroutine(mFBManager.GetEarnedAchievements(res));
	        } else {
				res.Success = false;
				res.ErrorMessage = FBError.NOT_LOGGED_IN;
				yield return null;
	        }
        }

		public IEnumerator GetFBAchievements( FBRequestResult res ) {
            if (mFBManager.IsLoggedIn) {
                yield return StartCoroutine(mFBManager.GetAchievements(res));
	        } else {
				res.Success = false;
				res.ErrorMessage = FBError.NOT_LOGGED_IN;
				yield return null;
	        }
        }

		public IEnumerator SubmitAchievement( string id, FBRequestResult res ) {
            if (mFBManager.IsLoggedIn) {
                yield return StartCoroutine(mFBManager.SubmitAchievement(res, id));
	        } else {
				res.Success = false;
				res.ErrorMessage = FBError.NOT_LOGGED_IN;
				yield return null;
	        }
        }

        /// <summary>
        /// The last argument, after title and desc, is always empty; EvtFBShare, and through it the
        /// share reward, fires only when the share reports success.
        /// </summary>
        public IEnumerator ShareToFB(string title, string desc, string url, FBRequestResult res) {
            if (mFBManager.IsLoggedIn) {
                yield return StartCoroutine(mFBManager.ShareToFB(res, url, title, desc, string.Empty));
				if (res.Success&& this.EvtFBShare != null) this.EvtFBShare();
            } else {
				res.Success = false;
				res.ErrorMessage = FBError.NOT_LOGGED_IN;
				yield return null;
	        }
        }

		/// <summary>
		/// The QueryResult filled by the registration check is reused for the submit, so its
		/// success and errorMsg afterwards describe the submit.
		/// </summary>
		public IEnumerator SubmitScore( string level, int score, FBRequestResult res ) {
            if (mFBManager.IsLoggedIn) {
                SELDELOR.QueryResult queryResult = new SELDELOR.QueryResult();
				yield return StartCoroutine( CheckUserRegistrationStatus(queryResult));
				if (mIsRegistered) {
					yield return StartCoroutine( SELDELOR.LeaderboardQuery.Instance.submitScore(mFBManager.UserId, mFBManager.AppId, level, score, queryResult) );
					if (!queryResult.success) {
						res.Success = false;
						res.ErrorMessage = queryResult.errorMsg;
					} else {
						res.Success = true;
						yield return null;
					}
					
				} else {
					res.Success = false;
					res.ErrorMessage = FBError.DB_FAILED_REG;
				}
				
	        } else {
				res.Success = false;
				res.ErrorMessage = FBError.NOT_LOGGED_IN;
				yield return null;
	        }
        }

		/// <summary>
		/// Picks the cached list for the mode and lets the query fill it in place, read afterwards
		/// through GlobalRankList, WeeklyRankList or FBRankList; res.Success is set true before the
		/// query and the query's own outcome is not copied into res.
		/// </summary>
		public IEnumerator GetLeaderboard(string level, int limit, SELDELOR.LeaderboardMode mode, FBRequestResult res ) {
            if (mFBManager.IsLoggedIn) {
                List<SELDELOR.PlayerRank> rankList = null;
				if (mode == SELDELOR.LeaderboardMode.ALLTIME) {
					rankList = mGlobalRankList;
				} else if (mode == SELDELOR.LeaderboardMode.WEEKLY) {
					rankList = mWeeklyRankList;
				} else if (mode == SELDELOR.LeaderboardMode.FACEBOOK) {
					rankList = mFBRankList;
				}
				
				SELDELOR.QueryResult queryResult = new SELDELOR.QueryResult();
				yield return StartCoroutine( CheckUserRegistrationStatus(queryResult));
				if (mIsRegistered) {
					res.Success = true;
					yield return StartCoroutine( SELDELOR.LeaderboardQuery.Instance.getLeaderboard(mFBManager.UserId, mFBManager.AppId, level, mode, limit, rankList) );
				} else {
					res.Success = false;
					res.ErrorMessage = FBError.DB_FAILED_REG;
				}
				
	        } else {
				res.Success = false;
				res.ErrorMessage = FBError.NOT_LOGGED_IN;
				yield return null;
	        }
        }
		
		public List<SELDELOR.PlayerRank> GetLocalLeaderboard(string level) {
			return mLocalLeaderboard.getRankList(level);
		}

		/// <summary>
		/// With a cached registration it marks the result successful with no response and skips the
		/// server. Otherwise a found user has the FB profile loaded if needed and its names
		/// replaced by those stored on the server; an unknown user is registered from the Facebook
		/// profile.
		/// </summary>
		private IEnumerator CheckUserRegistrationStatus( SELDELOR.QueryResult queryResult ) {
			if (mIsRegistered) {
				queryResult.setSuccess(null);
				yield break;
			}
			
			yield return StartCoroutine( SELDELOR.LeaderboardQuery.Instance.isRegistered(mFBManager.UserId, queryResult) );
			if (queryResult.success) {
				if (mFBManager.FBUser == null) {
					FBRequestResult res = new FBRequestResult();
					yield return StartCoroutine(mFBManager.GetMe(res));
				}
				FBUser user = mFBManager.FBUser;
				Hashtable userInfo = (Hashtable)queryResult.jsonResponse;
				user.FirstName 	= (string)userInfo["first_name"];
				user.LastName 	= (string)userInfo["last_name"];
				Debug.Log("User found in DB");
				mIsRegistered = true;
			} else {
				Debug.Log("User not found in DB. Attempting register User to DB");
				FBUser user = mFBManager.FBUser;
				// Uses the FBUser loaded by an earlier GetMe, with a fixed username string.
				yield return StartCoroutine( SELDELOR.LeaderboardQuery.Instance.register(user.UserId, user.FirstName, user.LastName, "USERNAME_IS_DEPRECATED", user.Gender, user.Locale, user.Email, queryResult) );
				if (queryResult.success) {
					mIsRegistered = true;
				} else {
					Debug.Log(queryResult.errorMsg);
					mIsRegistered = false;
				}
			}
		}

		/// <summary>
		/// Re-registers the user with the new name as first name and an empty last name, then
		/// updates the local FBUser whatever the query returned.
		/// </summary>
		public IEnumerator UpdateUserName( string name ) {
			FBUser user = mFBManager.FBUser;
			SELDELOR.QueryResult queryResult = new SELDELOR.QueryResult();
			yield return StartCoroutine( SELDELOR.LeaderboardQuery.Instance.register(user.UserId, name, string.Empty, "USERNAME_IS_DEPRECATED", user.Gender, user.Locale, user.Email, queryResult) );
			user.FirstName = name;
			user.LastName = string.Empty;
		}
		
		public bool mIgnoreShareDateTime;
		
		public void FBShareReward() {
			if (!mFBShareRewardEnable)
				return;
			StartCoroutine ( FBShareRewardImp() );
		}
		
		/// <summary>
		/// Stops silently when server time is unavailable, so the device clock never decides the
		/// reward.
		/// </summary>
		IEnumerator FBShareRewardImp() {
			SELDELOR.ServerDateTimeResult serverDateTimeResult = new SELDELOR.ServerDateTimeResult();
			yield return StartCoroutine (getServerDateTime(serverDateTimeResult));
			if (!serverDateTimeResult.timeSetFromServer)
				yield break;
			System.DateTime lastShare = GlobalSettings.instance.mLastFBShareDateTime;
			System.DateTime now = serverDateTimeResult.now;
			// The reward day starts at 06:00 server time: at 05:00 on day 2 refreshTime becomes
			// day 1 06:00, at 06:30 on day 2 it stays day 2 06:00.
			DateTime refreshTime = now.Date;
			refreshTime = refreshTime.AddHours (6);
			if (now < refreshTime)
				refreshTime = refreshTime.AddDays (-1);
			// && binds tighter than ||, so mIgnoreShareDateTime alone grants the reward. A last
			// share at day 1 07:00 blocks a reward at day 2 05:00, as it is not before day 1
			// 06:00, but allows one at day 2 06:30.
			if (now > refreshTime && lastShare < refreshTime || mIgnoreShareDateTime) {
				Toaster.ToastData toastData = new Toaster.ToastData();
				// The localized title is formatted with the amount and the localized currency name
				// as arguments 0 and 1.
				string title = LanguageManager.Instance.GetTextValue("ToastFBShareRewardTitle");
				string spriteName = "toast_challenge_";
				string desc = string.Empty;
				if (mFBShareReward.mType == RewardType.Gems) {
					PlayerManager.instance.addGem(mFBShareReward.mAmount);
					spriteName += "gems";
					// The description is "+" and the amount, then a fixed character chosen per
					// currency.
					desc = "+" + mFBShareReward.mAmount + " " + Convert.ToChar(182);
					title = string.Format(title, mFBShareReward.mAmount, LanguageManager.Instance.GetTextValue("CurrencyGem"));
				} else {
					PlayerManager.instance.addCoin(mFBShareReward.mAmount);
					spriteName += "coin";
					desc = "+" + mFBShareReward.mAmount + " " + Convert.ToChar(164);
					title = string.Format(title, mFBShareReward.mAmount, LanguageManager.Instance.GetTextValue("CurrencyCoin"));
				}
				toastData.mTitle = title;
				toastData.mSpriteName = spriteName;
				toastData.mDesc = desc;
				
				Toaster.toast(toastData);
				
				// Storing the server time and saving makes the once-per-day rule hold across
				// sessions.
				GlobalSettings.instance.mLastFBShareDateTime = now;
				GlobalSettings.instance.save();
			}
		}
	}
}
