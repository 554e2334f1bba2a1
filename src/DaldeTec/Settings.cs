using UnityEngine;

namespace DaldeTec
{
	/// <summary>
	/// Daldetec settings.
	/// </summary>
	public class Settings : ScriptableObject {
		
		private static Settings sInstance = null;
		/// <summary>
		/// Loads "daldeTecSettings" from a Resources folder once and caches it. Returns null when
		/// the asset is missing, so callers that dereference it throw.
		/// </summary>
		public static Settings Instance
		{
			get 
			{ 
				// Unity's object test also treats a destroyed asset as missing, so it gets
				// reloaded.
				if(!sInstance)
				{
					string assetFilename = "daldeTecSettings";
					sInstance = Resources.Load<Settings>(assetFilename);
					if(!sInstance)
					{
						Debug.Log(assetFilename + " is missing! If you have moved it, please put it back!");
						return null;
					}
				}
				return sInstance; 
			}
		}
		
		// *** COMSCORE ***
		public ComScoreSettings mComScoreSettings;
		
		// ***  GOOGLE ANALYTICS ***
		public GoogleAnalyticsSettings mGASettings;
		
		// *** VALUE POTION ***
		public ValuePotionSettings mVPSettings;
		
		
		// *** PLATFORM SETTINGS ***
		// Android
		[SerializeField] private bool mUseGooglePlayOBBDownloader = false;
		[SerializeField] private string mGooglePlayBase64PublicKey = string.Empty;
		[SerializeField] private int mTargetSDKVersion = 14;
		
		public bool UseGooglePlayOBBDownloader { get { return mUseGooglePlayOBBDownloader; } }
		public string GooglePlayBase64PublicKey { get { return mGooglePlayBase64PublicKey; } }
		public int targetSdkVersion { get { return mTargetSDKVersion; } }
	}

}
