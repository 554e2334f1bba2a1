using UnityEngine;

/// <summary>
/// The pause state of a run: pausing stops game time and tells the listeners; resuming gives back
/// the time scale that was in force (a super or a hint may have it at 0).
/// </summary>
public class PauseManager
{
	private static PauseManager sInstance;

	public static PauseManager instance
	{
		get
		{
			if(sInstance == null)
			{
				sInstance = new PauseManager();
			}
			return sInstance;
		}
	}

	public event System.Action<bool> EvtOnPauseChanged;

	private bool mPaused = false;
	private float mUnpausedTimeScale = 1.0f;

	public bool Paused
	{
		get { return mPaused; }
		set
		{
			if(mPaused == value)
				return;

			mPaused = value;
			if(mPaused)
			{
				mUnpausedTimeScale = Time.timeScale;
				Time.timeScale = 0.0f;
			}
			else
			{
				Time.timeScale = mUnpausedTimeScale;
			}

			if(EvtOnPauseChanged != null)
				EvtOnPauseChanged(mPaused);
		}
	}
}
