/*
 * Talks to the Facebook Graph achievements endpoint with blocking web requests. One shared
 * instance fills the app ID and access token into URL templates, reads the app's achievement list,
 * and registers or deletes an achievement by pointing at a page URL built from its title.
 * Responses are parsed with MiniJsonExtensions into hashtables. Network failures in the request
 * methods are logged and reported as false or as an empty list.
 */
using UnityEngine;
using System;
using System.Net;
using System.Collections;
using System.Collections.Generic;
using System.IO;

public class FacebookAchievementHelper
{
	static FacebookAchievementHelper sInstance	= null;
	
	/// <summary>
	/// The {app_id} and {access_token} placeholders are filled by the two properties below;
	/// {httppath} in the add template is filled on each call in addOrRemoveAchievement.
	/// </summary>
	string mGetFBAchievementUrl	= "https://graph.facebook.com/{app_id}/achievements?access_token={access_token}";
	string mAddFBAchievementUrl	= "https://graph.facebook.com/{app_id}/achievements?achievement={httppath}&access_token={access_token}";
	string mAddAchievementMethod = "POST";
	string mDeleteAchievementMethod = "DELETE";
	public string mAppID = "YOUR_FACEBOOK_APP_ID";
	public string mAppSecret  = string.Empty;
	public string mAccessToken = "YOUR_FACEBOOK_APP_ID|";
	
	public string mApokalipsxAchievementUrl = "http://achievements.example/achievements_2/";
	
	/// <summary>
	/// Private, so instances come only from the instance property. The token is the app ID and the
	/// app secret joined by a pipe and is built once here, so later changes to mAppID or mAppSecret
	/// do not reach it.
	/// </summary>
	FacebookAchievementHelper ()
	{
		mAppID	= FBSettings.AppId;
		mAccessToken = mAppID + "|" + mAppSecret;
	}

	public string getFacebookAchievementUrl
	{
		get
		{
			string url = mGetFBAchievementUrl.Replace("{app_id}",mAppID);
			url = url.Replace("{access_token}",mAccessToken);
			return url;
		}
	}

	public string addFacebookAchievementUrl
	{
		get
		{
			string url = mAddFBAchievementUrl.Replace("{app_id}",mAppID);
			url = url.Replace("{access_token}",mAccessToken);
			return url;
		}
	}

	/// <summary>
	/// A failed request and an app with no achievements both yield an empty list; on success each
	/// element of the JSON data array becomes one entry.
	/// </summary>
	public FacebookAchievementDataList getAchievement()
	{		
		string response;
		if(_getAchievement(out response))
		{
			Hashtable hashtable = MiniJsonExtensions.hashtableFromJson(response);
			ArrayList arrayList = (ArrayList) hashtable["data"];
			return convertArrayListToFacebookAchievementDataList(arrayList);
		}
		return new FacebookAchievementDataList();
	}

	private bool _getAchievement(out string responseString)
	{
		responseString = string.Empty;
	
		try
		{	
			HttpWebRequest myReq = (HttpWebRequest)WebRequest.Create(getFacebookAchievementUrl);
			// The response is disposed on every path, which closes its stream and frees the
			// connection.
			using(HttpWebResponse myResp = (HttpWebResponse)myReq.GetResponse())
			{
				// Any status other than 200 skips reading the body and ends in return false.
				if ((int)myResp.StatusCode == 200) {
					Stream respStream = myResp.GetResponseStream();
					using(StreamReader respReader = new StreamReader(respStream))
						responseString = respReader.ReadToEnd();
					return true;
				}
			}
		}
		catch(Exception e)
		{
			Debug.Log(e.Message);
		}
		return false;
	}
	
	private FacebookAchievementDataList convertArrayListToFacebookAchievementDataList(ArrayList arrayList)
	{
		FacebookAchievementDataList list = new FacebookAchievementDataList();
		foreach(object obj in arrayList)
		{
			FacebookAchievementData data = new FacebookAchievementData((Hashtable)obj);
			list.Add(data);
		}
		return list;
	}

	public bool addAchievement(string title)
	{
		return addOrRemoveAchievement(title, true);
	}

	public bool removeAchievement(string title)
	{
		return addOrRemoveAchievement(title, false);
	}

	public static FacebookAchievementHelper instance
	{
		get
		{
			if(sInstance == null)		sInstance = new FacebookAchievementHelper();
			return sInstance;
		}
	}

	private bool addOrRemoveAchievement(string achievementTitle, bool add = true)
	{
		try
		{
			string fileExt = ".html";
			// The page URL is the title lowercased, with spaces turned into underscores and .html
			// appended, so "First Blood" becomes first_blood.html under mApokalipsxAchievementUrl;
			// it goes into the query as is.
			string myApokalipsxAchievementUrl = mApokalipsxAchievementUrl + achievementTitle.ToLower().Replace(' ','_')+fileExt;
			string url = addFacebookAchievementUrl.Replace("{httppath}",myApokalipsxAchievementUrl);
			HttpWebRequest myReq = (HttpWebRequest)WebRequest.Create(url);
			// Adding and removing use the same URL; only the HTTP verb differs, POST to add and
			// DELETE to remove.
			myReq.Method = add?mAddAchievementMethod:mDeleteAchievementMethod;
			using(HttpWebResponse myResp = (HttpWebResponse)myReq.GetResponse())
			{
				if ((int)myResp.StatusCode == 200) {
					Stream respStream = myResp.GetResponseStream();
					string responseString;
					using(StreamReader respReader = new StreamReader(respStream))
						responseString = respReader.ReadToEnd();
					Debug.Log(responseString);

					Hashtable hashtable = MiniJsonExtensions.hashtableFromJson(responseString);
					// The result is the JSON success field; if that field is missing or is not a
					// bool, the unboxing throws and the catch below turns it into false.
					return (bool) hashtable["success"];
				}
			}
		}
		catch(Exception e)
		{
			Debug.Log(e.Message);
		}

		return false;
	}
}
public class FacebookAchievementDataList : List<FacebookAchievementData>
{  
}

[System.Serializable]
public class FacebookAchievementData 
{
	public string mUrl;
	public string mType;
	public string mTitle;
	public ArrayList mImage;
	public string mDescription;
	public string mUpdateTime;
	public Hashtable mData;
	public string mID;
	public Hashtable mContext;

	/// <summary>
	/// Copies only the keys it knows and ignores all others; any key that is absent leaves its
	/// field null.
	/// </summary>
	public FacebookAchievementData(Hashtable hashtable)
	{
		foreach(string key in hashtable.Keys)
		{
			switch(key)
			{
			case "url":
				mUrl = ((string)hashtable[key]);
				break;
			case "type":
				mType = ((string)hashtable[key]);
				break;
			case "title":
				mTitle = ((string)hashtable[key]);
				break;
			case "image":
				mImage = ((ArrayList)hashtable[key]);
				break;
			case "description":
				mDescription = ((string)hashtable[key]);
				break;
			case "updated_time":
				mUpdateTime = ((string)hashtable[key]);
				break;
			case "data":
				mData = ((Hashtable)hashtable[key]);
				break;
			case "id":
				mID = ((string)hashtable[key]);
				break;
			case "context":
				mContext = ((Hashtable)hashtable[key]);
				break;
			}
		}
		
	}
}
