/*
 * Holds one leaderboard entry (user id, name, rank, score and country code), built from plain
 * values, from a JSON hashtable, or copied from another entry.
 */
using System;
using System.Collections;

namespace SELDELOR
{
	public class PlayerRank
	{
		public string fb_userid;
		public string name;
		public int rank;
		public int score;
		public string countryCode;
		

		public PlayerRank(string userId, string name, int rank, int score, string countryCode = "")
		{
			this.fb_userid = userId;
			this.name = name;
			this.rank = rank;
			this.score = score;
			this.countryCode = countryCode;
		}
		
		public PlayerRank(Hashtable info)
		{
			this.fb_userid = (string)info["fb_userid"];
			this.name = (string)info["name"];
			// Convert.ToInt32 accepts the boxed JSON number whatever its numeric type, so 12.0
			// becomes 12.
			this.rank = System.Convert.ToInt32(info["rank"]);
			this.score = System.Convert.ToInt32(info["score"]);
			this.countryCode = (string)info["country_code"];
		}
		
		public PlayerRank (PlayerRank playerRank)
		{
			this.fb_userid = playerRank.fb_userid;
			this.name = playerRank.name;
			this.rank = playerRank.rank;
			this.score = playerRank.score;
			this.countryCode = playerRank.countryCode;
		}
	}
}
