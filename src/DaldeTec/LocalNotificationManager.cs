using UnityEngine;
using System.Runtime.CompilerServices;
using System;

namespace DaldeTec
{
	public static class LocalNotificationManager
	{
		#if UNITY_ANDROID && !UNITY_EDITOR

		private static AndroidJavaClass sAndroidLocalNotification = null;
		
		static LocalNotificationManager()
		{
			AndroidJavaObject currentActivity;
			using (var UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
				currentActivity = UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
				currentActivity = currentActivity.Call<AndroidJavaObject>("getApplicationContext");
			}
			
			sAndroidLocalNotification = new AndroidJavaClass("com.seldelor.localnotification.Manager");
			sAndroidLocalNotification.CallStatic("setContext", currentActivity);
		}
		
		public static void schedule(int id, string title, string message, double afterSeconds)
		{
			sAndroidLocalNotification.CallStatic("schedule", id, title, message, afterSeconds);
		}
		
		public static void schedule(int id, string title, string message, DateTime date)
		{
			long milliseconds = (long)(date.ToUniversalTime().Subtract(new System.DateTime(1970,1,1))).TotalMilliseconds;
			sAndroidLocalNotification.CallStatic("schedule", id, title, message, milliseconds);
		}
		
		public static void cancel(int id)
		{
			sAndroidLocalNotification.CallStatic("cancel", id);
		}
		
		public static void clear()
		{
			sAndroidLocalNotification.CallStatic("clear");
		}
	
		#else
	
		public static void schedule(int id, string title, string message, double afterSeconds){}
		public static void schedule(int id, string title, string message, DateTime date){}
		public static void cancel(int id){}
		public static void clear(){}
		
		#endif
	}
}
