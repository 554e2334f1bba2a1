/*
 * Plays attack and parry sounds on a one-shot AudioSource added in Awake, and keeps a second,
 * looping run source going while the Movable is roughly grounded. The component stays enabled only
 * when a run clip is set, because mMovable is only fetched then. Attack and parry subscriptions
 * are made either way. While enabled it follows PauseManager pause changes.
 */
using UnityEngine;
using System.Collections.Generic;

public class MovableAudioController : MonoBehaviour {
	public List<AudioClip> mAttacks = new List<AudioClip>();
	public AudioClip mRun;
	public AudioClip mAirAttack;
	public AudioClip mParry;
	public AudioClip mAirParry;

	private AudioSource mAudioSource;
	private AudioSource mRunAudioSource;
	
	private Movable mMovable;
	
	void Awake() {
		mAudioSource = gameObject.AddComponent<AudioSource>();
		mAudioSource.playOnAwake = false;
		
		if(mRun != null){
			mMovable = GetComponent<Movable>();
			mRunAudioSource = gameObject.AddComponent<AudioSource>();
			mRunAudioSource.playOnAwake = false;
			mRunAudioSource.clip = mRun;
			mRunAudioSource.loop = true;
		}
		
		BehaviorAttack behaviorAttack = GetComponent<BehaviorAttack>();
		if (behaviorAttack) {
			behaviorAttack.EvtOnAttack += onAttack;
		}
		
		BehaviorHero behaviorHero = GetComponent<BehaviorHero>();
		if (behaviorHero) {
			behaviorHero.EvtOnParry += onParry ;
		}
		
		// Without a run clip mMovable stays null, and FixedUpdate and onPauseChanged, which use it
		// and the run source directly, are kept from running.
		enabled = mMovable != null;
	}
	
	void OnEnable()
	{
		PauseManager.instance.EvtOnPauseChanged += onPauseChanged;
	}
	
	void OnDisable()
	{
		mAudioSource.Stop();
		if (mRunAudioSource) {
			mRunAudioSource.Stop();
		}
		PauseManager.instance.EvtOnPauseChanged -= onPauseChanged;
	}
	
	void onPauseChanged (bool paused)
	{
		// Pausing stops the loop, and unpausing restarts it only if grounded. FixedUpdate handles
		// the airborne case on later steps.
		if(paused)
			mRunAudioSource.Stop();
		else if(mMovable.IsRoughlyGrounded)
			mRunAudioSource.Play();
	}
	
	void onAttack(int index) {
		// The ground clip at index plays when grounded or when there is no air clip. An index past
		// the list or a null entry plays nothing; for example, with three clips, index 3 is
		// silent.
		if ((mMovable && mMovable.IsRoughlyGrounded) || mAirAttack == null) {
			if (mAttacks.Count > index && mAttacks[index] != null) {
				mAudioSource.clip = mAttacks[index];
				mAudioSource.Play();
			}
		} else {
			mAudioSource.clip = mAirAttack;
			mAudioSource.Play();
		}
	}
	
	void onParry() {
		if ((mMovable && mMovable.IsRoughlyGrounded) || mAirParry == null) {
			mAudioSource.clip = mParry;
			mAudioSource.Play();
		} else {
			mAudioSource.clip = mAirParry;
			mAudioSource.Play();
		}
	}
	
	void FixedUpdate() {
		// Leaving the ground pauses rather than stops the run loop, so landing resumes it from
		// where it paused.
		if(mMovable.IsRoughlyGrounded && !mRunAudioSource.isPlaying)
			mRunAudioSource.Play();
		else if(!mMovable.IsRoughlyGrounded && mRunAudioSource.isPlaying)
			mRunAudioSource.Pause();
	}

	public void replaceRunAudioClip (AudioClip audioClip)
	{
		// Swapping the clip is ignored when there is no run source, which happens when no run clip
		// was set.
		if(mRunAudioSource != null){
			mRunAudioSource.clip = audioClip;
		}
	}

	public void resetRunAudioClip ()
	{
		if(mRunAudioSource != null){
			mRunAudioSource.clip = mRun;
		}
	}

	public AudioSource getAudioSource ()
	{
		return mAudioSource;
	}
}
