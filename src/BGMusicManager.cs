using UnityEngine;

/// <summary>
/// Loops the background music of the current scene on its own AudioSource. Music plays only while
/// GlobalSettings' sound flag is on.
/// </summary>
public class BGMusicManager : MonoBehaviour
{
	private static BGMusicManager sInstance;

	public static BGMusicManager instance
	{
		get
		{
			if(sInstance == null)
			{
				sInstance = new GameObject("BGMusicManager").AddComponent<BGMusicManager>();
			}
			return sInstance;
		}
	}

	private AudioSource mAudioSource;

	void Awake()
	{
		if(sInstance == null)
		{
			sInstance = this;
		}
		mAudioSource = GetComponent<AudioSource>();
		if(mAudioSource == null)
		{
			mAudioSource = gameObject.AddComponent<AudioSource>();
		}
		mAudioSource.loop = true;
	}

	/// <summary>
	/// The clip already playing goes on without restarting; another clip replaces it.
	/// </summary>
	public void play(AudioClip clip)
	{
		if(mAudioSource.clip == clip && mAudioSource.isPlaying)
			return;

		mAudioSource.Stop();
		mAudioSource.clip = clip;
		if(clip != null && GlobalSettings.instance.mSound)
		{
			mAudioSource.Play();
		}
	}
}
