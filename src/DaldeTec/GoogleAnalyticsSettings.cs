/*
 * Serializable Google Analytics configuration: app name, profile IDs and collect URL.
 */
using UnityEngine;

namespace DaldeTec
{
	[System.Serializable]
	public class GoogleAnalyticsSettings
	{
		public string mAppName;
		public string[] mProfileIDs;
		public string mCollectUrl;
	}
}
