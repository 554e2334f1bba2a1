using System;
using UnityEngine;

namespace DaldeTec
{
	/// <summary>
	/// Ad service credentials and the push project ID, kept in the Settings asset.
	/// </summary>
	[Serializable]
	public class ValuePotionSettings
	{
		[SerializeField] private string mIOSClientId;
		[SerializeField] private string mIOSSecretKey;
		[SerializeField] private string mAndroidClientId;
		[SerializeField] private string mAndroidSecretKey;
		[SerializeField] private string mGoogleAPIProjectID;

		public string iOSClientId { get { return mIOSClientId; } }
		public string iOSSecretKey { get { return mIOSSecretKey; } }
		public string AndroidClientId { get { return mAndroidClientId; } }
		public string AndroidSecretKey { get { return mAndroidSecretKey; } }
		public string GoogleAPIProjectID { get { return mGoogleAPIProjectID; } }
	}
}
