/*
 * Sends leaderboard and player requests through the inherited query coroutine and keeps a single
 * live instance. Each public method packs its arguments into a Hashtable and passes an action name
 * and version string to query. It then waits for query to finish and leaves the outcome in the
 * caller's QueryResult or list. Friend leaderboards return nothing until setFriendList has
 * supplied a non-empty list.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;

namespace SELDELOR
{
	public class LeaderboardQuery : JsonQueryWWW
	{
		private List<string>	mFriendIDs;

		public static LeaderboardQuery	Instance {get; private set;}

		public LeaderboardQuery() : base()
		{
		}

		/// <summary>
		/// The first enabled copy becomes Instance and survives scene loads; any later copy
		/// destroys its own game object, so only one stays alive.
		/// </summary>
		void OnEnable()
		{
			if(Instance)
			{
				//already instanced, delete duplicate
				UnityEngine.Object.Destroy(gameObject);
				return;
			}
			
			UnityEngine.Object.DontDestroyOnLoad(gameObject);
			Instance	= this;
		}

		public void		setFriendList(List<string> friendIDs)
		{
			// The list is kept by reference, so later changes by the caller show up in the next
			// friend query.
			mFriendIDs	= friendIDs;
		}
		
		public IEnumerator	isRegistered(string fb_userid, QueryResult result)
		{
			Hashtable param	= new Hashtable();
			param["fb_userid"]		= fb_userid;
			
			yield return StartCoroutine(query("isRegistered", "2.0", param, result));
		}
		
		public IEnumerator	register(string fb_userid, string first_name, string last_name, string username, string gender, string locale, string email, QueryResult result)
		{
			Hashtable param	= new Hashtable();
			param["fb_userid"]		= fb_userid;
			param["first_name"]		= first_name;
			param["last_name"]		= last_name;
			param["username"]		= username;
			param["gender"]			= gender;
			param["locale"]			= locale;
			param["email"]			= email;
			
			yield return StartCoroutine(query("register", "2.0", param, result));
		}
		
		public IEnumerator	submitScore(string fb_userid, string gamecode, string level, int score, QueryResult result)
		{
			Hashtable param	= new Hashtable();
			param["fb_userid"] 	= fb_userid;
			param["gamecode"]	= gamecode;
			param["level"]		= level;
			param["score"]		= score;
			
			yield return StartCoroutine(query("submitScore", "2.0", param, result));
		}
		
		/// <summary>
		/// Results go into the caller's list, since a coroutine cannot return them. In FACEBOOK
		/// mode with no friends, the list is cleared and no request is sent.
		/// </summary>
		public IEnumerator	getLeaderboard(string fb_userid, string gamecode, string level, LeaderboardMode mode, int limit, List<PlayerRank> rankList)
		{
			if(mode == LeaderboardMode.FACEBOOK)
			{
				if(mFriendIDs == null || mFriendIDs.Count == 0)
				{
					rankList.Clear();
					yield break;
				}
			}
			
			QueryResult		result			= new QueryResult();
			Hashtable 		param			= new Hashtable();
			
			param["fb_userid"]		= fb_userid;
			param["gamecode"] 		= gamecode;
			param["level"]			= level;
			param["mode"]			= mode.ToString().ToLower();
			param["limit"]			= limit;
			
			if(mode == LeaderboardMode.FACEBOOK)
			{
				var	friends		= new ArrayList();
				friends.AddRange(mFriendIDs);
				
				param["friends"]		= friends;
			}
			
			yield return StartCoroutine(query("leaderboard", "2.0", param, result));
			
			// The list is cleared only after the request finishes, so the old entries stay visible
			// while waiting; a null response leaves the list empty.
			rankList.Clear();
			
			if(result.jsonResponse != null)
			{
				var	response		= (ArrayList)result.jsonResponse;
				foreach(Hashtable rankInfoTable in response)
				{
					rankList.Add(new PlayerRank(rankInfoTable));
				} 
			}
		}

		public IEnumerator	getUserCountryCode(string fb_userid, QueryResult result)
		{
			Hashtable 	param	= new Hashtable();
			param["fb_userid"]	= fb_userid;
			
			yield return StartCoroutine(query("getUserCountryCode", "1.0", param, result));
		}

		public IEnumerator 	getFacebookFriendListCountryFlag(object fbidList, QueryResult result)
		{
			// The ID list is passed as the whole parameter object instead of being wrapped in a
			// Hashtable.
			yield return StartCoroutine(query("getFacebookFriendListCountryFlag", "1.0", fbidList, result));
		}
	}
}
