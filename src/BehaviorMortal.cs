/*
 * Shared damage and death handling for killable objects. Projectile and melee hits pass only when
 * the object is not immortal and the attacker's type bit is in mAttackFilterMask. handleAttacked
 * then spawns a pooled death prefab that carries the hit velocity, and returns this object to the
 * pool. Fire deaths go through onFire with a separate prefab. GameManager counters are updated
 * according to whether the dying object is the hero and, for hits, who made the kill. Temporary
 * immortality runs as a coroutine that blinks the sprite.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;

public class BehaviorMortal : MonoBehaviour
{
	public Movable.Type mCollideFilterMask;
	public Movable.Type mAttackFilterMask;
	public GameObject mDeadPrefab;

	public GameObject mDeadOnFirePrefab;

	protected Movable mMovable;

	public tk2dSprite mSprite;
	private Tweener mBlinkTweener;
	
	public bool mImmortalMode = false;
	
	protected virtual void Awake()
	{
		mMovable = GetComponent<Movable>();
	}
	
	private void OnDisable()
	{
		if (mBlinkTweener != null) 
		{
			mBlinkTweener.Kill();
			mImmortalMode = false;
		}
	}
	
	public void immortalForSeconds( float sec )
	{
		StartCoroutine(	immortalForSecondsImp(sec) );
	}
	
	private IEnumerator immortalForSecondsImp(float sec)
	{
		mImmortalMode = true;
		// The blink tweener is killed and the mode ended in OnDisable as well, in case the object is
		// pooled during immortality.
		mBlinkTweener = HotweenHelper.Blink( mSprite, 0.1f, null );
	
		yield return new WaitForSeconds(sec);
		
		mBlinkTweener.Kill();
		mImmortalMode = false;
	}
	
	public virtual void handleAttacked(Vector2 velocity, Movable attackerMovable)
	{
		if (mDeadPrefab != null) {
			Transform deadTransform = transform;
			GameObject deadObject = ObjectPool.instance.GetObjectForType(mDeadPrefab, deadTransform.parent, false);
			
			Transform newTransform = deadObject.transform;
			newTransform.localPosition = deadTransform.localPosition;
			PrefabHelper.CopyState( newTransform, mDeadPrefab.transform, (uint)CopyFlag.TRANSFORM);
			
			Rigidbody2D[] rigidBodies = deadObject.GetComponentsInChildren<Rigidbody2D>();
			foreach (Rigidbody2D rigidBody in rigidBodies) {
				// Every rigidbody in the death prefab takes on the velocity of the hit.
				rigidBody.velocity = velocity;
			}
		}
		
		// The object goes back to the pool first; the hero's own death never counts as a kill.
		ObjectPool.instance.PoolObject(gameObject, true);
		
		if (GameManager.instance.mHero == mMovable) {
			return;
		}
		
		// Only kills made by the hero are counted.
		if (attackerMovable != null && attackerMovable == GameManager.instance.mHero) {
			GameManager.instance.incrementEnemiesKilledCounter();
		}
	}

	public virtual bool handleAttackedByProjectile(Vector2 velocity, Movable movable)
	{
		// Bitmask filter: if the attacker's mType shares no bit with mAttackFilterMask, the AND is
		// 0 and the hit is ignored with false.
		if( mImmortalMode || (mAttackFilterMask & movable.mType) == 0)
		{
			return false;
		}

		handleAttacked(velocity, movable);
		return true;
	}

	public virtual bool handleAttackedByMelee(Movable collidingMovable)
	{
		if (mImmortalMode || (mAttackFilterMask & collidingMovable.mType) == 0) 
		{
			return false;
		}
		
		handleAttacked(collidingMovable.Velocity, collidingMovable);
		return true;
	}

	public virtual void onFire()
	{
		// A burned hero is reported to GameManager. Any other burned object counts as an enemy
		// kill, whoever caused the fire.
		if( GameManager.instance.mHero == mMovable )
		{
			/* Special Case */
			GameManager.instance.onGetBurned();
		}
		else
		{
			GameManager.instance.incrementEnemiesKilledCounter();
		}

		if( mDeadOnFirePrefab != null )
		{
			Transform deadTransform = transform;
			
			GameObject deadObject = ObjectPool.instance.GetObjectForType(mDeadOnFirePrefab, deadTransform.parent, false);
			Transform newTransform = deadObject.transform;
			newTransform.localPosition = deadTransform.localPosition;
			PrefabHelper.CopyState( newTransform, mDeadOnFirePrefab.transform, (uint)CopyFlag.TRANSFORM);
		}
		
		ObjectPool.instance.PoolObject(gameObject, true);
	}
}
