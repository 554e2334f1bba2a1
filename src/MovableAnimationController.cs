/*
 * Drives a tk2d sprite animator from gameplay events. Awake looks up each configured clip name
 * once, then subscribes handlers to jump, climb, attack, parry, landing, falling and crash events
 * only when the clip each handler needs was found. Every event handler returns early while the
 * super clip plays. When a one-shot clip (start, block, attack, land, parry or super) completes,
 * playback returns to run if roughly grounded, else to drop. LateUpdate swaps between run and idle
 * by horizontal speed.
 */
using UnityEngine;

public class MovableAnimationController : MonoBehaviour {
	public string mStart;
	public string mIdle;
	public string mRun;
	public string mJump;
	public string mDrop;
	public string mLand;
	public string mClimbWall;
	public string mClimbLedge;
	public string mBlock;
	public string[] mAttacks;
	public string mAirAttack;
	public string mParry;
	public string mAirParry;
	/// <summary>
	/// Threshold on the absolute horizontal velocity: below it a playing run clip switches to idle,
	/// at or above it a playing idle clip switches to run. For example, with the default 0.1, a
	/// speed of 0.05 shows idle and 0.1 shows run.
	/// </summary>
	public float mIdleVelocity = 0.1f;
	
	private Movable mMovable;
	private tk2dSpriteAnimator mAnimator;
	private tk2dSpriteAnimationClip mStartClip;
	private tk2dSpriteAnimationClip mIdleClip;
	private tk2dSpriteAnimationClip mRunClip;
	private tk2dSpriteAnimationClip mJumpClip;
	private tk2dSpriteAnimationClip mDropClip;
	private tk2dSpriteAnimationClip mLandClip;
	private tk2dSpriteAnimationClip mClimbWallClip;
	private tk2dSpriteAnimationClip mClimbLedgeClip;
	private tk2dSpriteAnimationClip mBlockClip;
	private tk2dSpriteAnimationClip[] mAttacksClip;
	private tk2dSpriteAnimationClip mAirAttackClip;
	private tk2dSpriteAnimationClip mParryClip;
	private tk2dSpriteAnimationClip mAirParryClip;
	/// <summary>
	/// Set by playSuperClip and cleared by stopSuperClip or by any completion handled in
	/// onAnimationCompleted. While it plays, event-driven clip changes are ignored.
	/// </summary>
	private tk2dSpriteAnimationClip mSuperClip;
	
	/// <summary>
	/// Last clip chosen by onAttack: the ground attack at the event's index, or the air attack.
	/// Completion and the drop and landing guards compare against it.
	/// </summary>
	private tk2dSpriteAnimationClip mCurrentAttackClip;
	
	public bool isParrying() {
		// Checks both the ground and the air parry, but reports false whenever no ground parry
		// clip was found.
		return mParryClip != null && (mAnimator.IsPlaying(mParryClip) || mAnimator.IsPlaying(mAirParryClip));
	}
	
	public bool isClimbing() {
		return mClimbWallClip != null && mAnimator.IsPlaying(mClimbWallClip);
	}
	
	public bool isAirAttacking() {
		return mAirAttackClip != null && mAnimator.IsPlaying(mAirAttackClip);
	}
	
	public bool isAttacking() {
		return mAttacksClip != null && mAnimator.IsPlaying(mCurrentAttackClip);
	}
	
	public void playSuperClip(string animationName) {
		// An empty name changes nothing. An unknown name leaves mSuperClip null, so nothing plays
		// and no guard blocks events.
		if (animationName == string.Empty) return;
		
		mSuperClip = mAnimator.GetClipByName(animationName);
		
		if (mSuperClip != null) {
			mAnimator.PlayFromFrame(mSuperClip, 0);
		}
		
	}
	
	public void stopSuperClip() {
		// Only forgets the clip and does not stop the animator. The clip keeps playing, but
		// handlers stop deferring to it and its completion no longer triggers the return to run.
		mSuperClip = null;
	}
	
	public void replaceRunClip(string animationName) {
		// The playing state is read before the swap so that a run already in progress continues
		// with the new clip. Otherwise the new clip is used the next time run is played.
		bool playing = mAnimator.IsPlaying(mRunClip);
		
		mRunClip = mAnimator.GetClipByName(animationName);
		if (playing) {
			mAnimator.Play(mRunClip);
		}
	}
	
	public void resetRunClip() {
		bool playing = mAnimator.IsPlaying(mRunClip);
		
		// Restores the clip named by mRun, undoing replaceRunClip.
		mRunClip = mAnimator.GetClipByName(mRun);
		if (playing) {
			mAnimator.Play(mRunClip);
		}
	}
	
	void Awake() {
		// The animator may sit on a child object, so it is searched for below this one.
		mAnimator = GetComponentInChildren<tk2dSpriteAnimator>();
		
		// Set clips for existent animations
		mStartClip = mAnimator.GetClipByName(mStart);
		mIdleClip = mAnimator.GetClipByName(mIdle);
		mRunClip = mAnimator.GetClipByName(mRun);
		mJumpClip = mAnimator.GetClipByName(mJump);
		mDropClip = mAnimator.GetClipByName(mDrop);
		mLandClip = mAnimator.GetClipByName(mLand);
		mClimbLedgeClip = mAnimator.GetClipByName(mClimbLedge);
		mClimbWallClip = mAnimator.GetClipByName(mClimbWall);
		mBlockClip = mAnimator.GetClipByName(mBlock);
		mAirAttackClip = mAnimator.GetClipByName(mAirAttack);
		mParryClip = mAnimator.GetClipByName(mParry);
		mAirParryClip = mAnimator.GetClipByName(mAirParry);
		
		// With no attack names, mAttacksClip stays null, so attack events are never subscribed and
		// isAttacking reports false.
		if (mAttacks.Length > 0) {
			mAttacksClip = new tk2dSpriteAnimationClip[mAttacks.Length];
			for (int i = 0; i < mAttacks.Length; i++) {
				mAttacksClip[i] = mAnimator.GetClipByName(mAttacks[i]);
			}
		}
		
		// Event registration
		mAnimator.AnimationCompleted += onAnimationCompleted;
		
		BehaviorJump behaviorJump = GetComponent<BehaviorJump>();
		if (mJumpClip != null && behaviorJump) {
			behaviorJump.EvtOnJump += onJump;
		}
		
		BehaviorClimb behaviorClimb = GetComponent<BehaviorClimb>();
		if (behaviorClimb) {
			// Starting a climb and reaching a wall both show the wall-climb clip.
			if (mClimbWallClip != null) { behaviorClimb.EvtOnStartClimb += onClimbWall; }
			if (mClimbWallClip != null) { behaviorClimb.EvtOnReachWall += onClimbWall; }
			if (mClimbLedgeClip != null) { behaviorClimb.EvtOnReachLedge += onClimbLedge; }
			// onClimbEnd can fall back to the drop clip, so it is only wired when that clip
			// exists.
			if (mDropClip != null) { behaviorClimb.EvtOnEndClimb += onClimbEnd; }
		}

		BehaviorAttack behaviorAttack = GetComponent<BehaviorAttack>();
		if ((mAttacksClip != null) && (mAttacksClip.Length > 0) && behaviorAttack) {
			behaviorAttack.EvtOnAttack += onAttack;
		}
		
		BehaviorHero behaviorHero = GetComponent<BehaviorHero>();
		if (mParryClip != null && behaviorHero) {
			behaviorHero.EvtOnParry += onParry ;
		}
		
		mMovable = GetComponent<Movable>();
		// onLanded falls back to the run clip when there is no land clip, so it needs run to
		// exist.
		if (mRunClip != null) { mMovable.EvtOnLanded += onLanded; }
		if (mDropClip != null) { mMovable.EvtOnFalling += onDrop; }
		if (mBlockClip != null) { mMovable.EvtOnCrashed += onCrashed; }

	}

	/// <summary>
	/// Runs on each enable, so a pooled or re-enabled object replays its start clip, or run if it
	/// has none.
	/// </summary>
	void OnEnable()
	{
		// play start or run animation
		if (mStartClip != null) { mAnimator.Play(mStartClip); }
		else if (mRunClip != null) { mAnimator.Play (mRunClip); }
	}

	void onJump() {
		if (mAnimator.IsPlaying(mSuperClip)) {
            return;
        }
		mAnimator.PlayFromFrame(mJumpClip, 0);
	}
	
	void onDrop() {
		// A jump clip keeps playing through the fall, and falling can be reported mid-attack.
		// Neither is cut off by the drop clip, nor is a wall contact.
		if (mMovable.IsWalled || mAnimator.IsPlaying(mJumpClip) || mAnimator.IsPlaying(mCurrentAttackClip) || mAnimator.IsPlaying(mSuperClip)) return; // can be triggered DURING attack

		mAnimator.Play(mDropClip);
	}

	void onCrashed(Destructible.DestroyType type) {
		// Crashes reported from above do not play the block clip.
		if (type == Destructible.DestroyType.Above || mAnimator.IsPlaying(mSuperClip)) return;
		
		mAnimator.Play(mBlockClip);
	}

	void onAttack(int index) {
		if (mAnimator.IsPlaying(mSuperClip)) {
            return;
        }
		
		// Grounded, or airborne with no air-attack clip, uses the ground attack at index, which
		// must be within the configured attack names. For example, airborne with an air clip plays
		// the air attack whatever the index.
		if (mMovable.IsRoughlyGrounded || mAirAttackClip == null) {
			mCurrentAttackClip = mAttacksClip[index];
		} else {
			mCurrentAttackClip = mAirAttackClip;
		}
		
		// Starting at frame 0 makes each attack event begin the clip from its first frame.
		mAnimator.PlayFromFrame(mCurrentAttackClip, 0);
	}
	
	void onParry() {
		if (mAnimator.IsPlaying(mSuperClip)) {
            return;
        }
		
		// Air parry is used only when airborne and an air-parry clip exists. Otherwise the ground
		// parry plays.
		mAnimator.Play(mMovable.IsRoughlyGrounded || mAirParryClip == null ? mParryClip : mAirParryClip);
	}
	
	void onClimbLedge() {
		if (mAnimator.IsPlaying(mSuperClip)) {
            return;
        }
		mAnimator.Play(mClimbLedgeClip);
	}
	
	void onClimbWall() {
		if (mAnimator.IsPlaying(mSuperClip)) {
            return;
        }
		mAnimator.Play(mClimbWallClip);
	}
	
	void onClimbEnd() {
		// A ledge climb in progress is left to finish rather than being replaced when the climb
		// ends.
		if (mAnimator.IsPlaying(mClimbLedgeClip) || mAnimator.IsPlaying(mSuperClip)) return;
			
		mAnimator.PlayFromFrame(mMovable.IsRoughlyGrounded ? mRunClip : mDropClip, 0);
	}
	
	void onLanded() {
		// Skipped during an attack, during the start clip (landing can be reported right after
		// spawning) and during the super clip.
		if (mAnimator.IsPlaying(mCurrentAttackClip) || mAnimator.IsPlaying(mStartClip) || mAnimator.IsPlaying(mSuperClip)) return; // can be triggered DURING attack, or AFTER start anim

		if (mLandClip != null) {
			mAnimator.Play(mLandClip);
		} else {
			mAnimator.Play(mRunClip);
		}
	}
	
	void onAnimationCompleted(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip)
	{
		// Only these one-shot clips return to run or drop. Jump, drop, run, idle and climb clips
		// are not listed, so their completion leaves the animator as it is.
		if (clip == mStartClip || clip == mBlockClip || clip == mCurrentAttackClip || clip == mLandClip || 
			clip == mParryClip || clip == mAirParryClip || clip == mSuperClip) {
			if (mMovable.IsRoughlyGrounded) {
				mAnimator.Play(mRunClip);
			} else {
				mAnimator.Play(mDropClip != null ? mDropClip : mRunClip);
			}
            // Cleared after any listed clip completes, not only the super clip itself.
            mSuperClip = null;
		}
	}

	void LateUpdate() {
		// Run and idle are left alone when there is no idle clip, or when a jump clip exists and
		// the object is airborne, because jump or drop then owns the animation.
		if (mIdleClip == null || (mJumpClip != null && !mMovable.IsRoughlyGrounded)) return;

		if (mAnimator.IsPlaying(mRunClip)) {
			if (Mathf.Abs(mMovable.Velocity.x) < mIdleVelocity) {
				mAnimator.Play(mIdleClip);
			}
		} else if (mAnimator.IsPlaying(mIdleClip)) {
			if (Mathf.Abs(mMovable.Velocity.x) >= mIdleVelocity) {
				mAnimator.Play(mRunClip);
			}
		}
	}
}
