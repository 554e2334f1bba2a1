/*
 * A pooled clone that moves horizontally at mVelocityX and performs a single melee swing. The
 * spawner calls setMovable and setAnimationClipName, then attack(), which plays the clip and opens
 * a hit window. While the timer is between mAttackStart and mAttackEnd, each physics step overlaps
 * a box around the clone and damages each collider once. When any clip finishes, the clone goes
 * back to the pool.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShadowClone : MonoBehaviour
{
	private Transform mTransform;
	private Rigidbody2D mRigidbody;
	private tk2dSpriteAnimator mAnimator;
	private Movable mMovable;
	
	private string mAnimationClipName = string.Empty;
	
	public bool mIsAttacking = false;
	public float mAttackStart = 0.1f;
	public float mAttackEnd = 0.5f;
	public Vector2 mHitBoxStart = -Vector2.one;
	/// <summary>
	/// Corners are relative to the clone's position; the defaults give a 2 by 2 box centred on it.
	/// </summary>
	public Vector2 mHitBoxEnd = Vector2.one;
	public LayerMask mAttackMask;
	
	private float mTimer;
	/// <summary>
	/// Objects already hit in this swing; attack() clears it so each target is hit once per swing.
	/// </summary>
	private List<GameObject> mAttackedObjects = new List<GameObject>();
	public float mVelocityX = 5f;
	
	
	private void Awake ()
	{
		mTransform = transform;
		mRigidbody = rigidbody2D;
		mAnimator = GetComponentInChildren<tk2dSpriteAnimator>();
		mAnimator.AnimationCompleted += onAnimationCompleted;
	}
	
	public void setMovable(Movable movable)
	{
		mMovable = movable;
	}
	
	public void setAnimationClipName(string animationClipName)
	{
		mAnimationClipName = animationClipName;
	}
	
	public void attack()
	{
		mAnimator.Play(mAnimationClipName);
		
		mAttackedObjects.Clear();
		mTimer = 0;
		mIsAttacking = true;
	}
	
	private void FixedUpdate ()
	{
		mRigidbody.velocity = new Vector2(mVelocityX, 0f);
		
		if(mIsAttacking)
		{
			if(mTimer > mAttackStart && mTimer < mAttackEnd)
			{
				atkMelee();
			}
			// The timer grows after the check, so with 0.02 s steps the first check sees 0 and
			// hits begin near 0.12 s.
			mTimer += Time.fixedDeltaTime;
		}
	}
	
	private void atkMelee()
	{
		Vector2 self = mTransform.position;
		Collider2D[] hitObjects = Physics2D.OverlapAreaAll(mHitBoxStart + self, mHitBoxEnd + self, mAttackMask);
		foreach(Collider2D collider in hitObjects)
		{
			if(collider.gameObject == gameObject
			   || !collider.gameObject.activeSelf
			   || mAttackedObjects.Contains(collider.gameObject))
				continue;
			
			// hp loss
			mAttackedObjects.Add(collider.gameObject);
			// Objects on the destructible layer get the destructible handler; movable and player
			// layers take melee damage through BehaviorMortal, crediting mMovable.
			if(collider.gameObject.layer == PlatformManager.DestructibleLayer)
			{
				Destructible destructible = collider.GetComponent<Destructible>();
				if(destructible)
				{
					destructible.handleDestructibleByAttack(mMovable);
				}
			}
			else if(collider.gameObject.layer == PlatformManager.MovableLayer
			        || collider.gameObject.layer == PlatformManager.PlayerLayer)
			{
				BehaviorMortal behaviorMortal = collider.GetComponent<BehaviorMortal>();
				if(behaviorMortal)
				{
					behaviorMortal.handleAttackedByMelee(mMovable);
				}
			}
		}
	}
	
	private void onAnimationCompleted(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip)
	{
		mIsAttacking = false;
		ObjectPool.instance.PoolObject(gameObject);
	}
}
