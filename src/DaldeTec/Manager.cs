/*
 * Persistent single instance that sets up analytics, ValuePotion, optional push and Fingerprint on
 * first enable, then forwards pause, resume and quit to session tracking.
 */
using UnityEngine;

namespace DaldeTec
{
	public class Manager : MonoBehaviour
	{
		public static Manager Instance { get; private set; }
	
		void OnEnable()
		{
			// Any later Manager destroys its own GameObject and returns before repeating setup.
			if(Instance)
			{
				Destroy(gameObject);
				return;
			}
			DontDestroyOnLoad(gameObject);
			Instance = this;

			new GoogleAnalytics(this);
			
			// ValuePotion
			ValuePotionSettings vpSettings = Settings.Instance.mVPSettings;
			// Looks on this object and its children; without one, the key assignments below throw.
			ValuePotionManager vpManager = gameObject.GetComponentInChildren<ValuePotionManager>();
			vpManager.iOS_ClientId = vpSettings.iOSClientId;
			vpManager.iOS_SecretKey = vpSettings.iOSSecretKey;
			vpManager.Android_ClientId = vpSettings.AndroidClientId;
			vpManager.Android_SecretKey = vpSettings.AndroidSecretKey;
			ValuePotionManager.Initialize();
			ValuePotionManager.OnStart();
		
			if(!string.IsNullOrEmpty(vpSettings.GoogleAPIProjectID))
			{
				GCM.Initialize();
				GCM.Register(vpSettings.GoogleAPIProjectID);
				ValuePotionManager.SetPushEnable(true);
			}

			Fingerprint.Initialize();
			Fingerprint.login();

			Debug.Log("DaldeTecManager initialized!");
			// Reports the initial foreground session start through the same path as a resume.
			OnApplicationPause(false);
		}

		void OnApplicationPause(bool pause)
		{
			if(pause)
			{
				GoogleAnalytics.Instance.trackSession(false, true);
				ComScoreManager.onExitForeground();
			}
			else
			{
				GoogleAnalytics.Instance.trackSession(true, true);
				ComScoreManager.onEnterForeground();
			}
		}

		void OnApplicationQuit()
		{
			ValuePotionManager.Destroy();
			GoogleAnalytics.Instance.trackSession(false, false);
		} 
	}
}
