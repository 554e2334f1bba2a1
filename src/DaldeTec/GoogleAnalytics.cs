using System;
using System.Collections;
using System.Text;
using UnityEngine;

namespace DaldeTec
{
	/// <summary>
	/// Sends Measurement Protocol hits (sessions, screen views, events) to every profile ID in the
	/// Settings asset, under one client ID kept in PlayerPrefs, to the settings' collect address.
	/// </summary>
	public class GoogleAnalytics
	{
		public static GoogleAnalytics Instance { get; private set; }

		private MonoBehaviour mOwner;
		private GoogleAnalyticsSettings mSettings;
		private string mClientId;

		public GoogleAnalytics(MonoBehaviour owner)
		{
			mOwner = owner;
			mSettings = Settings.Instance.mGASettings;

			mClientId = PlayerPrefs.GetString("GAClientId", string.Empty);
			if(string.IsNullOrEmpty(mClientId))
			{
				mClientId = Guid.NewGuid().ToString();
				PlayerPrefs.SetString("GAClientId", mClientId);
				PlayerPrefs.Save();
			}

			Instance = this;
		}

		/// <summary>
		/// Opens (start) or closes a session with a pageview hit.
		/// </summary>
		public void trackSession(bool start, bool async)
		{
			send("t=pageview&sc=" + (start ? "start" : "end"), async);
		}

		public void trackScreenView(string screenName, bool async)
		{
			send("t=screenview&cd=" + esc(screenName), async);
		}

		/// <summary>
		/// An empty label and a negative value are left out of the hit.
		/// </summary>
		public void trackEvent(string category, string action, string label, int value, bool async)
		{
			string hit = "t=event&ec=" + esc(category) + "&ea=" + esc(action);
			if(!string.IsNullOrEmpty(label))
				hit += "&el=" + esc(label);
			if(value >= 0)
				hit += "&ev=" + value;
			send(hit, async);
		}

		/// <summary>
		/// Async hits are followed by a coroutine of the owner that logs a failure; the others (at
		/// quit) are only sent off.
		/// </summary>
		private void send(string hit, bool async)
		{
			if(mSettings == null || mSettings.mProfileIDs == null || string.IsNullOrEmpty(mSettings.mCollectUrl))
				return;

			foreach(string profileId in mSettings.mProfileIDs)
			{
				string body = "v=1&tid=" + esc(profileId) + "&cid=" + mClientId
					+ "&an=" + esc(mSettings.mAppName) + "&" + hit;
				WWW www = new WWW(mSettings.mCollectUrl, Encoding.UTF8.GetBytes(body));
				if(async && mOwner != null)
				{
					mOwner.StartCoroutine(wait(www));
				}
			}
		}

		private static string esc(string s)
		{
			return Uri.EscapeDataString(s ?? string.Empty);
		}

		private static IEnumerator wait(WWW www)
		{
			yield return www;
			if(!string.IsNullOrEmpty(www.error))
			{
				Debug.Log("GoogleAnalytics: " + www.error);
			}
		}
	}
}
