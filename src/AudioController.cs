/*
 * Plays the menu music and sound effects only while the GlobalSettings sound flag is on.
 * SetMusicOn writes that flag, plays or pauses the music to match and saves the settings.
 */
using UnityEngine;

public class AudioController : MonoBehaviour 
{
	public AudioSource mBGMusic;
	public AudioSource mButtonSFX;
	public AudioSource mSlideSFX;
		
	public void PlayMusic()
	{
		if(GlobalSettings.instance.mSound)
		{
			mBGMusic.Play();
		}
	}
	
	public void PlayButtonSFX()
	{
		if(GlobalSettings.instance.mSound)
		{
			mButtonSFX.Play();
		}
	}
	
	public void PlaySlideSFX()
	{
		if(GlobalSettings.instance.mSound)
		{
			mSlideSFX.Play();
		}
	}
	
	public void SetMusicOn(bool  isON)
	{
		GlobalSettings.instance.mSound = isON;
		
		if(isON)
		{
			mBGMusic.Play();
		}else
		{
			mBGMusic.Pause();
		}
		
		// Save GlobalSettings to PlayerPrefs;
		GlobalSettings.instance.save();
	}
}
