using UnityEngine;

namespace DaldeTec
{
	/// <summary>
	/// comScore manager.
	/// 
	/// Android:
	/// 1. Setup the customer id and secret. (The rest of your setup is handled automatically)
	/// </summary>
	public static class ComScoreManager
	{
	#if UNITY_ANDROID && !UNITY_EDITOR

	private static AndroidJavaClass sComScore = null;
	static ComScoreManager()
	{
		AndroidJavaObject currentActivity;
		using (var UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
			currentActivity = UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");			
			currentActivity = currentActivity.Call<AndroidJavaObject>("getApplicationContext");
		}
		
		sComScore = new AndroidJavaClass("com.comscore.analytics.comScore");
		ComScoreSettings comScoreSettings = Settings.Instance.mComScoreSettings;
		
		sComScore.CallStatic("setCustomerC2", comScoreSettings.CustomerC2);
		sComScore.CallStatic("setPublisherSecret", comScoreSettings.PublisherSecret);
		
		sComScore.CallStatic("setAppContext", currentActivity);
	}

	public static void onEnterForeground()
	{
		Debug.Log("comScore: onEnterForeground()");
		sComScore.CallStatic("onEnterForeground");
	}

	public static void onExitForeground()
	{
		Debug.Log("comScore: onExitForeground()");
		sComScore.CallStatic("onExitForeground");
	}

	#else

	public static void onEnterForeground(){}
	public static void onExitForeground(){}

	#endif
	}

}
