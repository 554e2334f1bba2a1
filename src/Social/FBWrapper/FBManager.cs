/*
 * Wraps Facebook SDK calls as Unity coroutines that each take an FBRequestResult, fire one SDK
 * request, and then yield every frame until the callback sets Finished. Every coroutine except
 * InitFB and LoginFB first checks login and returns at once with NOT_LOGGED_IN if the user is not
 * logged in. SDK errors are copied into the result by handleFBError. Parsed responses are cached
 * in the manager's fields (profile, permissions, rank list with the player's index, earned
 * achievement ids, app requests) and read back through the properties.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SELDELOR;
using Facebook.MiniJSON;

namespace Social.FBWrapper
{
	public class FBManager
	{
		#region Constants
		/// <summary>
		/// A comma-separated permission list in the form LoginFB passes to FB.Login.
		/// </summary>
		public static string DEFAULT_PERMISSIONS = "public_profile,email,user_friends,publish_actions";
		public static string GAME_PERMISSIONS = "user_games_activity,friends_games_activity";
		#endregion

		#region Variables
		private Dictionary<string, bool> mPermissionDict;
		private FBUser mFBUser;
		private List<SELDELOR.PlayerRank> mRankList = new List<SELDELOR.PlayerRank>();
		/// <summary>
		/// The player's position in the last fetched score list, or -1 when absent. It can point
		/// past the end of RankList when the player ranked beyond the requested count.
		/// </summary>
		private int mUserScoreIndex = 0;
		/// <summary>
		/// Kept in a field so the GetFBScore callback can read it and replace 0 with the full list
		/// size.
		/// </summary>
		private int mMaxScoreCount = 0;
		private List<FBUserAppRequest> mUserAppRequestList = new List<FBUserAppRequest>();
		private HashSet<string> mEarnedAchievementIDList = new HashSet<string>();
		#endregion
		
		#region Properties
		public bool IsLoggedIn{ get { return FB.IsLoggedIn; } }
		public FBUser FBUser{ get{ return mFBUser; } }
		public string UserId { get { return FB.UserId; } }
		public string AppId { get { return FB.AppId; } }
		public List<PlayerRank> RankList{ get{ return mRankList; } }	
		public HashSet<string> EarnedAchievementIDList { get{ return mEarnedAchievementIDList; } }
		public List<FBUserAppRequest> UserAppRequestList{ get{ return mUserAppRequestList; } }
		public int UserScoreIndex { get { return mUserScoreIndex; } }
		/// <summary>
		/// An index past the end means GetFBScore put the player in the last slot, so that slot is
		/// returned. Before any fetch the index is 0, which reads the first entry.
		/// </summary>
		public SELDELOR.PlayerRank UserRank
		{
			get
			{
				if (mUserScoreIndex != -1)
				{
					if (mUserScoreIndex < mRankList.Count)
						return mRankList[mUserScoreIndex];
					return mRankList[mRankList.Count - 1];
				}

				Debug.Log("User not found!");
				return null;
			}
		}
		#endregion
		
		#region Private Methods
		/// <summary>
		/// Returns true when the SDK reported an error, after copying it into the result. Finished
		/// is left for the caller's callback to set.
		/// </summary>
		private bool handleFBError(FBResult result, FBRequestResult requestResult)
		{
			if(result.Error != null)
			{	
				requestResult.Success = false;
				requestResult.ErrorMessage = result.Error;
				Debug.Log("FB Request error: " + result.Error + "\n" + result.Text);
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// Does not set Finished; each coroutine returns right after a false result, so nothing
		/// waits on the flag.
		/// </summary>
		private bool validateLogin(FBRequestResult requestResult)
		{
			if(IsLoggedIn == true)
				return true;
			else
			{
				requestResult.Success = false;
				requestResult.ErrorMessage = FBError.NOT_LOGGED_IN;
				return false;
			}
		}
		#endregion
		
		#region Public Methods
		public bool IsPermissionGranted(string permission)
		{
			if(mPermissionDict == null)
			{
				Debug.Log("Permission Dict is NULL. Please GetPermissionDictionary first");
				return false;
			}

			// A permission absent from the fetched list counts as not granted.
			return mPermissionDict.ContainsKey(permission) && mPermissionDict[permission];
		}
		#endregion
		
		#region Coroutine FB Methods
		///<summary>
		/// Initialize Facebook
		///<summary>
		public IEnumerator InitFB(FBRequestResult res)
		{
			// Success and Finished are set only from this callback, so the coroutine waits until
			// the SDK reports initialisation.
			FB.Init(()=>
					{
						res.Success = true;
						res.Finished = true;
					}, null);
			while(!res.Finished) yield return null;			
		}
		
		///<summary>
		/// Login to Facebook
		///<summary>
		public IEnumerator LoginFB(FBRequestResult res, string permissions)
		{
			FB.Login(permissions, 
					(result)=>
					{ 
						if(!handleFBError(result, res))
						{
							// With no SDK error, the login counts as successful only if the SDK
							// now reports a logged-in user; otherwise the result is FAILED_LOGIN.
							res.Success = FB.IsLoggedIn;
							res.ErrorMessage = res.Success ? FBError.SUCCESS : FBError.FAILED_LOGIN;
						}
						
						res.Finished = true; 
					});
			while(!res.Finished) yield return null;
		}
		
		///<summary>
		/// Logout from Facebook
		///<summary>
		public void LogoutFB()
		{
			if(FB.IsLoggedIn == true)
				FB.Logout();
		}
		
		///<summary>
		/// Get User Info / Profile
		///<summary>
		public IEnumerator GetMe(FBRequestResult res)
		{	
			if(validateLogin(res) == false) yield break;
			
			FB.API("/me", Facebook.HttpMethod.GET, 
					result => {
									if(!handleFBError(result, res))
									{
										Debug.Log(result.Text);
										
										// name, first_name, last_name and locale are read with the
										// indexer and must be present; email and gender are
										// optional and fall back as shown.
										var dict = Json.Deserialize(result.Text) as Dictionary<string, object>;
										
										string name = dict["name"] as string;
										
										string firstName = dict["first_name"] as string;
										string lastName = dict["last_name"] as string;
										string email = dict.ContainsKey("email") ? (dict["email"] as string) : string.Empty;
										string locale = dict["locale"] as string;
										// A missing gender is stored as this fixed placeholder
										// text.
										string gender = dict.ContainsKey("gender") ? (dict["gender"] as string) : "Identity Crisis";
										
										mFBUser = new FBUser(FB.UserId, name, firstName, lastName, email, gender, locale);
										res.Success = true;
									}
									res.Finished = true; 
								});
			while(!res.Finished) yield return null;
		}
		
		///<summary>
		/// Get permission which are granted by the user. Fetch this value for uncertain permissions
		///<summary>
		public IEnumerator GetPermissionDictionary(FBRequestResult res)
		{
			if(validateLogin(res) == false) yield break;

			FB.API("/me/permissions", Facebook.HttpMethod.GET, 
					result => {
								if(!handleFBError(result, res))
								{
									// The dictionary is rebuilt on every successful fetch, so
									// permissions no longer listed do not linger.
									if(mPermissionDict == null)
										mPermissionDict = new Dictionary<string, bool>();
									else
										mPermissionDict.Clear();
									
									var dict = Json.Deserialize(result.Text) as Dictionary<string, object>;
									var permissionsList = dict["data"] as List<object>;
									foreach(Dictionary<string, object> permission in permissionsList)
									{
										// Maps each permission name to whether its status is
										// exactly "granted"; any other status maps to false.
										mPermissionDict[(string)permission["permission"]] = (string)permission["status"] == "granted";
									}

									res.Success = true;
									if(res.Success == false) res.ErrorMessage = FBError.PERMISSION_NOT_FOUND;
								}
								res.Finished = true; 
							});
			while(!res.Finished) yield return null;	
		}
		
		///<summary>
		/// Share post to user's feed
		///<summary>
		public IEnumerator ShareToFB(FBRequestResult res, string url, string linkName = "", string linkDesc = "", string picUrl = "")
		{
			if(validateLogin(res) == false) yield break;
			
			FB.Feed(toId:string.Empty, link:url, linkName:linkName, picture:picUrl, linkDescription:linkDesc, callback: result => {
							if(!handleFBError(result, res))
							{
								var dict = Json.Deserialize(result.Text) as Dictionary<string, object>;
								// Treated as success unless the response contains a "cancelled"
								// key.
								res.Success = !dict.ContainsKey("cancelled");
								if(res.Success == false)
									res.ErrorMessage = FBError.USER_CANCELLED;
							}
							res.Finished = true; 
						});
			while(!res.Finished) yield return null;
		}
		
		///<summary>
		/// Submit Achievement to FB
		///<summary>
		public IEnumerator SubmitAchievement(FBRequestResult res, string url)
		{
			if(validateLogin(res) == false) yield break;
			
			var data = new Dictionary<string, string>{{"achievement", url}};
			
			// Posts to the current user's achievements edge; DeleteAchievement uses the same path
			// and payload with DELETE.
			FB.API("/"+FB.UserId+"/achievements", Facebook.HttpMethod.POST, 
					 result => {	res.Success = !handleFBError(result, res);	res.Finished = true; }, data);
			while(!res.Finished) yield return null;
		}
		
		///<summary>
		/// Send FB Score
		///<summary>
		public IEnumerator SendFBScore(FBRequestResult res, int score, bool overrideHigherScore=false)
		{
			if(validateLogin(res) == false) yield break;
			
			// Without override, the stored score is read first, and the new score is posted only
			// if it is at least as high. For example, stored 120 with new 100 stops, while stored
			// 100 with new 100 posts.
			if(overrideHigherScore == false)
			{	
				int fbScore = 0;
				FB.API("me/scores", Facebook.HttpMethod.GET, 
					 result => {	res.Success = !handleFBError(result, res);
									if(res.Success == true)
									{
										Hashtable jsonData = result.Text.hashtableFromJson();
										// Only the first entry of the returned list is used; an
										// empty list leaves fbScore at 0, so any non-negative
										// score goes on to be posted.
										ArrayList jsonArr = (ArrayList)jsonData["data"];
										if(jsonArr.Count > 0)
										{
											Hashtable scoreInfo = (Hashtable)jsonArr[0];
											fbScore = (int)((double)scoreInfo["score"]);
										}
									}
										
									res.Finished = true; 
								});
				while(!res.Finished) yield return null;

				// Success is set to false here with ErrorMessage left unchanged, so a caller
				// cannot tell a lower score from other failures by message alone. A failed read of
				// the stored score stops here too, with its error.
				if(res.Success == false || fbScore > score)
				{
					res.Success = false;
					yield break;
				}
				else
					res.Reset();
			}
			
			// The Reset above cleared Success and Finished, so this second request can be awaited
			// on the same result object.
			var data = new Dictionary<string, string>{{"score",score.ToString()}};
			FB.API("me/scores", Facebook.HttpMethod.POST, 
					 result => {	res.Success = !handleFBError(result, res);	res.Finished = true; }, data);
			while(!res.Finished) yield return null;
		}

		///<summary>
		/// Delete Achievement on FB
		///<summary>
		public IEnumerator DeleteAchievement(FBRequestResult res, string url)
		{
			if(validateLogin(res) == false) yield break;
			
			var data = new Dictionary<string, string>{{"achievement", url}};
			
			FB.API("/"+FB.UserId+"/achievements", Facebook.HttpMethod.DELETE, 
					 result => {	res.Success = !handleFBError(result, res);	res.Finished = true; }, data);
			while(!res.Finished) yield return null;
		}

		///<summary>
		/// Check whether user likes FB page
		///<summary>
		public IEnumerator CheckUserLikesOnPage(FBRequestResult res, string pageId)
		{
			if(validateLogin(res) == false) yield break;
			
			// Success means the likes list returned for this page id is non-empty.
			FB.API("/me/likes/"+pageId, Facebook.HttpMethod.GET, 
					result => {
									if(!handleFBError(result, res))
									{
										var dict = Json.Deserialize(result.Text) as Dictionary<string, object>;
										var likesList = dict["data"] as List<object>;

										res.Success = likesList.Count > 0;
										if(res.Success == false) res.ErrorMessage = FBError.USER_NO_LIKE;
									}
									res.Finished = true; 
								});
			while(!res.Finished) yield return null;
		}
		
		///<summary>
		/// Send App-Request to other users
		///<summary>
		public IEnumerator SendFBRequest(FBRequestResult res, string title, string msg, string data = null)
		{
			if(validateLogin(res) == false) yield break;
			
			FB.AppRequest(msg, null, null, null, null, data, title, 
					 result => {	if(!handleFBError(result, res))
					 {
						 var dict = Json.Deserialize(result.Text) as Dictionary<string, object>;
						 // A cancelled dialog fails with USER_CANCELLED. A "request" key with a
						 // non-empty "to" list succeeds and records the recipient count. A
						 // "request" with a missing or empty "to" fails with USER_NO_SEND_REQUEST.
						 // A response with neither key leaves Success as it was.
						 if(dict.ContainsKey("cancelled"))
						 {
							 res.Success = false;
							 res.ErrorMessage = FBError.USER_CANCELLED;
						 }
						 else if(dict.ContainsKey("request") == true)
						 {
							 if(dict.ContainsKey("to"))
							 {
								 var userList = dict["to"] as List<object>;
								 if(userList.Count == 0)
								 {
									 res.Success = false;
									 res.ErrorMessage = FBError.USER_NO_SEND_REQUEST;
								 }
								 else
								 {
									 res.Success = true;
									 res.UserCount = userList.Count;
								 }
							 }
							 else
							 {
								 res.Success = false;
								 res.ErrorMessage = FBError.USER_NO_SEND_REQUEST;
							 }
						 }
					 }
					 res.Finished = true; });
			while(!res.Finished) yield return null;
		}

		///<summary>
		/// Get User Fb Score Data
		///<summary>
		public IEnumerator GetFBScore(FBRequestResult res, int maxCount = 0)
		{
			if(validateLogin(res) == false) yield break;
			// A maxCount of 0 means no limit: the callback replaces it with the length of the
			// list.
			mMaxScoreCount = maxCount;
					
			FB.API(FB.AppId + "/scores", Facebook.HttpMethod.GET, 
					result => {
									if(!handleFBError(result, res))
									{
										var dict = Json.Deserialize(result.Text) as Dictionary<string, object>;
									
										var scoreList = dict["data"] as List<object>;	
										if(mMaxScoreCount == 0) mMaxScoreCount = scoreList.Count; //no need to limit count
										
										// The list is rebuilt from scratch on each fetch, and the
										// index stays -1 until the player's id is seen.
										mRankList.Clear();
										mUserScoreIndex = -1;
										for (int i = 0; i < scoreList.Count; i ++)
										{
											var rankInfo = scoreList[i] as Dictionary<string,object>;
											
											var userInfo = rankInfo["user"] as Dictionary<string,object>;
											var userId = userInfo["id"] as string;														

											// Entries within the limit are added with rank i+1;
											// the score arrives as a long and is narrowed to int.
											if(i < mMaxScoreCount)
											{
												var score = (long)rankInfo["score"];										
												var name = userInfo["name"] as string;
												
												if(userId == FB.UserId)
													mUserScoreIndex = i;
												
												SELDELOR.PlayerRank playerRank = new PlayerRank(userId, name, i+1, (int)score);
												mRankList.Add(playerRank);
											}
											else if(mUserScoreIndex == -1)
											{
												// Past the limit, scanning continues only until the
												// player's entry appears, which then replaces the
												// last kept entry so the list stays at the limit.
												// For example, with limit 3 and the player at
												// position 5, the ranks become 1, 2, 5 and the index
												// is 4, which UserRank maps to the last slot.
												if(userId == FB.UserId)
												{
													mUserScoreIndex = i;
											
													var score = (long)rankInfo["score"];										
													var name = userInfo["name"] as string;
													
													SELDELOR.PlayerRank playerRank = new PlayerRank(userId, name, i+1, (int)score);
													
													mRankList.RemoveAt(mRankList.Count - 1);
													mRankList.Add(playerRank);
													break;
												}
											}
											else
											{
												// The player was already found within the limit, so
												// the rest of the list is not needed.
												break;
											}
										}
										res.Success = true;
									}
									res.Finished = true; 
								});
			while(!res.Finished) yield return null;
		}

		///<summary>
		/// Read all achievements setup on FB
		///<summary>
		public IEnumerator GetAchievements(FBRequestResult res)
		{
			if(validateLogin(res) == false) yield break;
			
			FB.API(FB.AppId + "/achievements", Facebook.HttpMethod.GET, 
					result => {	
									if(!handleFBError(result, res))
									{
										var dict = Json.Deserialize(result.Text) as Dictionary<string, object>;
									
										var achievementList = dict["data"] as List<object>;
										for (int i = 0; i < achievementList.Count; i ++)
										{
										}
										res.Success = true;
									}
									res.Finished = true; 
								});
			while(!res.Finished) yield return null;
		}

		///<summary>
		/// Read all achievement earned by player
		///<summary>
		public IEnumerator GetEarnedAchievements(FBRequestResult res)
		{
			if(validateLogin(res) == false) yield break;
			
			FB.API("me/achievements", Facebook.HttpMethod.GET, 
					result => {	
						if(!handleFBError(result, res))
						{
							var dict = Json.Deserialize(result.Text) as Dictionary<string, object>;

							var achievementList = dict["data"] as List<object>;
							// Rebuilt on each fetch; each id is read from the nested
							// data.achievement.id object, and the set drops duplicates.
							mEarnedAchievementIDList.Clear();
							for (int i = 0; i < achievementList.Count; i ++)
							{
								var achievementInfo = achievementList[i] as Dictionary<string,object>;
								var dataInfo = achievementInfo["data"] as Dictionary<string,object>;
								var achievementData = dataInfo["achievement"] as Dictionary<string,object>;
								
								var achievementURL = achievementData["id"] as string;								
								mEarnedAchievementIDList.Add(achievementURL);
							}
							res.Success = true;
						}
						res.Finished = true; 
					});
			while(!res.Finished) yield return null;
		}

		///<summary>
		/// Get number of friends who are using this app
		///<summary>
		public IEnumerator GetAppFriendCount(FBRequestResult res, List<string> friendIDs = null)
		{
			if(validateLogin(res) == false) yield break;
			
			// Counts only friends whose entry carries an "installed" key.
			FB.API("me/friends?fields=installed", Facebook.HttpMethod.GET, 
					result => {
									if(!handleFBError(result, res))
									{
										var dict = Json.Deserialize(result.Text) as Dictionary<string, object>;
									
										var friendList = dict["data"] as List<object>;	
										int userCount = 0;
										for (int i = 0; i < friendList.Count; i ++)
										{
											var userInfo = friendList[i] as Dictionary<string,object>;
											if(userInfo.ContainsKey("installed") == true)
											{
												// Ids are appended to the caller's list without
												// clearing it first.
												if(friendIDs != null)
													friendIDs.Add((string)userInfo["id"]);
												userCount ++;
											}
										}
										
										res.Success = true;
										res.UserCount = userCount;
									}
									res.Finished = true; 
								});
			while(!res.Finished) yield return null;
		}

		///<summary>
		/// Retrieve the data send by other user via FB app request
		///<summary>
		public IEnumerator GetAppRequest(FBRequestResult res)
		{
			if(validateLogin(res) == false) yield break;
			
			FB.API("me/apprequests", Facebook.HttpMethod.GET, 
					result => {
									if(!handleFBError(result, res))
									{
										var dict = Json.Deserialize(result.Text) as Dictionary<string, object>;
									
										var requestList = dict["data"] as List<object>;
										mUserAppRequestList.Clear();
										for (int i = 0; i < requestList.Count; i ++)
										{
											var userRequestInfo = requestList[i] as Dictionary<string, object>;
											
											var requestID = userRequestInfo["id"] as string;
											// Keeps only the part before the first underscore, so
											// "123_456" becomes "123".
											requestID = requestID.Substring(0,requestID.IndexOf('_'));
												
											var fromInfo = userRequestInfo["from"] as Dictionary<string, object>;
											var fromUser = fromInfo["name"] as string;
											var fromId = fromInfo["id"] as string;
											
											// Message and data stay null when the request lacks
											// those keys.
											string msg = null;
											if(userRequestInfo.ContainsKey("message"))
												msg = userRequestInfo["message"] as string;
											
											string data = null;
											if(userRequestInfo.ContainsKey("data"))
												data = userRequestInfo["data"] as string;
											
											FBUserAppRequest userAppRequest = new FBUserAppRequest(requestID, fromUser, fromId, msg, data);
											mUserAppRequestList.Add(userAppRequest);
										}
										res.Success = true;
									}
									res.Finished = true; 
								});
			while(!res.Finished) yield return null;
		}

		///<summary>
		/// Delete the app request
		///<summary>
		public IEnumerator DeleteAppRequest(FBRequestResult res, string requestId)
		{
			if(validateLogin(res) == false) yield break;
			
			// The request id is used directly as the Graph path, for example a RequestId read by
			// GetAppRequest.
			FB.API(requestId, Facebook.HttpMethod.DELETE, result => { res.Success = !handleFBError(result, res);
				res.Finished = true; }, null);
			while(!res.Finished) yield return null;
		}
		#endregion		
	}
}
