using UnityEngine;

/// <summary>
/// Rage gained per event during a run (the meter runs from 0 to 1), from the Resources asset
/// "InGameSettings" or these defaults.
/// </summary>
public class InGameSettings : ScriptableObject
{
	private const string ASSET_NAME = "InGameSettings";

	private static InGameSettings mInstance;

	public static InGameSettings instance
	{
		get
		{
			if( mInstance == null )
			{
				mInstance = Resources.Load( ASSET_NAME ) as InGameSettings;

				if( mInstance == null )
				{
					mInstance = ScriptableObject.CreateInstance<InGameSettings>();
				}
			}
			return mInstance;
		}
	}

	public float mDestructibleRageIncrement = 0.05f;
	public float mMortalRageIncrement = 0.1f;
	public float mCrashRageIncrement = 0.05f;
	public float mParryRageIncrement = 0.1f;
}
