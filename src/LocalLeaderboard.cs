/*
 * Keeps a per-level table of top scores in memory and saves it as one JSON string in PlayerPrefs.
 * The constructor sets the size cap and loads any saved table. AddNewScore changes only the
 * in-memory lists, and nothing is written until Save is called. Save and Load use the same layout:
 * a JSON object keyed by level, where each value is an array of objects with name, fb_userid, rank
 * and score.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using SELDELOR;

public class LocalLeaderboard
{	
	private Dictionary<string, List<PlayerRank>>	mScoreList = new Dictionary<string, List<PlayerRank>>();
	private const string SAVE_KEY					= "SELDELOR.LocalLeaderboard";
	private int 									mMaxScoreListCount;
	/// <summary>
	/// Load sets this when the stored string does not decode to a JSON object, so
	/// shouldCreateNewJson reports true even though the key exists.
	/// </summary>
	private bool									mJsonOutdated;
	
	public LocalLeaderboard(int limit)
	{
		mMaxScoreListCount		= limit;
		
		Load();
	}
	
	public bool	shouldCreateNewJson() 
	{
		return !PlayerPrefs.HasKey(SAVE_KEY) || mJsonOutdated;
	}	
	
	public bool	haveKey()
	{
		return PlayerPrefs.HasKey(SAVE_KEY);
	}

	/// <summary>
	/// Returns the stored list itself, so changes made by the caller change the table; an unknown
	/// level gets a fresh empty list that is not stored.
	/// </summary>
	public List<PlayerRank> getRankList(string level)
	{		
		if(mScoreList.ContainsKey(level))
		{
			return mScoreList[level];
		}
	
		return new List<PlayerRank>();
	}

	/// <summary>
	/// Keeps each list sorted from highest to lowest score, with ranks counted from 1, and inserts
	/// before the first lower score, so a tie goes after the equal scores already there. Example
	/// with a cap of 3 and scores 50, 30: adding 40 is not higher than 50, is inserted at index 1
	/// with rank 2, and 30 moves to rank 3.
	/// </summary>
	public void AddNewScore(string level, int score, string name="")
	{
		List<PlayerRank>	rankList;
		if(!mScoreList.TryGetValue(level, out rankList))
		{
			rankList = new List<PlayerRank>();
			mScoreList.Add(level, rankList);
		}
		
		if(rankList.Count > 0)
		{
			bool	inserted = false;
			
			for(int i=0;i<rankList.Count;i++)
			{	
				if(score > rankList[i].score)
				{
					inserted = true;
					var newPlayerRank = new PlayerRank(string.Empty, name, i+1, score, string.Empty);
					rankList.Insert(i, newPlayerRank);
					// The entries below move down one place.
					for(int j=i+1;j<rankList.Count;j++)
						rankList[j].rank = j+1;
					break;
				}
			}
			
			if(!inserted && rankList.Count < mMaxScoreListCount)
			{
				var newPlayerRank	= new PlayerRank(string.Empty, name, rankList.Count+1, score, string.Empty);
				rankList.Add(newPlayerRank);
			}
			else
			{
				// Runs after an insertion has pushed the list past the cap, dropping the lowest
				// scores from the end.
				while(rankList.Count > mMaxScoreListCount)
				{
					rankList.RemoveAt(rankList.Count-1);
				}
			}
		}
		else
		{
			var newPlayerRank	= new PlayerRank(string.Empty, name, 1, score, string.Empty);
			rankList.Add(newPlayerRank);
		}
	}
	
	public void	Save()
	{
		var root		= new Hashtable();
		
		foreach(var kvp in mScoreList)
		{
			var rankListArray	= new ArrayList(kvp.Value.Count);
			
			foreach(var e in kvp.Value)
			{
				var		rankData	= new Hashtable();
				rankData["name"]		= e.name;
				rankData["fb_userid"]	= e.fb_userid;
				rankData["rank"]		= e.rank;
				rankData["score"]		= e.score;
				
				rankListArray.Add(rankData);
			}
			
			root[kvp.Key]	= rankListArray;
		}
		
		var		jsonString	= root.toJson();
		PlayerPrefs.SetString(SAVE_KEY, jsonString);
		Debug.Log("Local Leaderboard saved");
	}
	
	public void Load()
	{
		if(!PlayerPrefs.HasKey(SAVE_KEY))
		{
			Debug.Log("No previous Local Leaderboard record found.");
			return;
		}
		
		var		jsonString	= PlayerPrefs.GetString(SAVE_KEY);
		var		root		= jsonString.hashtableFromJson();
		
		if(root == null)
		{
			Debug.Log("Local Leaderboard outdated!");
			mJsonOutdated	= true;
			return;
		}
		
		foreach(DictionaryEntry kvp in root)
		{
			var rankListArray			= (ArrayList)kvp.Value;
			var	rankList				= new List<PlayerRank>(rankListArray.Count);
			
			foreach(Hashtable rankData in rankListArray)
			{
				var	playerRank			= new PlayerRank(rankData);
				rankList.Add(playerRank);
			}
			
			mScoreList[(string)kvp.Key]		= rankList;
		}
		
		Debug.Log("Local Leaderboard loaded");
	}
}
