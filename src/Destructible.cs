using UnityEngine;

public class Destructible : PlatformObject {
	public enum DestroyType {
		None = 0,
		Side,
		Above
	}

	/// <summary>
	/// The type to destruct when atack.
	/// </summary>
	public Movable.Type mAttackDestructMask;
	
	/// <summary>
	/// The type to destruct when hit side.
	/// </summary>
	public Movable.Type mSideDestructMask;
	
	/// <summary>
	/// The type that destruct when hit above.
	/// </summary>
	public Movable.Type mTopDestructMask;
	
	/// <summary>
	/// The mass of this object. Default to 1;
	/// </summary>
	public float mMass = 1.0f;
	
	/// <summary>
	/// The prefab to instantiate in place of this object.
	/// Please make sure the rigidbody are complete in this prefab.
	/// If not, the rigidbodies won't disperse away.
	/// </summary>
	public GameObject mDestroyedPrefab;

	
	/// <summary>
	/// Swaps this object for its broken prefab, scatters its pieces, pools this object and updates
	/// the score counters.
	/// </summary>
	public void handleDestructibleByProjectile(Vector2 velocity) {
		if(mDestroyedPrefab != null) {
			GameObject go = ObjectPool.instance.GetObjectForType(
				mDestroyedPrefab,
				_Transform.parent
			);
			Transform trans = go.transform;
			trans.localPosition = _Transform.localPosition;
			// Copy Sorting orders and material color;
			PrefabHelper.CopyState(trans, mDestroyedPrefab.transform, (uint)CopyFlag.RENDERER);
			Rigidbody2D[] rigidBodies = go.GetComponentsInChildren<Rigidbody2D>();
			
			foreach(Rigidbody2D rigidBody in rigidBodies) {
				// Each piece gets 1x to 2x the impact velocity, so the pieces spread apart.
				rigidBody.velocity = velocity * Random.Range(1.0f, 2.0f);
			}
		}
		ObjectPool.instance.PoolObject(gameObject);
		// Movables drop any collision states that belong to this object when notified, so they
		// don't stay grounded on it.
		PlatformManager.instance.notifyPlaformDestroyed(gameObject);
		
		// Update crash count depending on whether trap or otherwise
		BaseTrap trap = GetComponent<BaseTrap>();
		// Traps count under their own type; a trap type with no case adds to no counter.
		if(trap != null) {
			switch(trap.trapType) {
			case TrapType.Mine:
				GameManager.instance.destroyMine();
				break;
				
			case TrapType.Pillar:
				GameManager.instance.destroyPillarTrap();
				break;
				
			case TrapType.FireBarrel:
				GameManager.instance.destroyFireBarrel();
				break;
			} //enum - TrapType
		}
		else {
			GameManager.instance.incrementDestructibleDestroyedCounter();
		}
	}

	public bool handleDestructibleByProjectile(Vector2 velocity, Movable collidingMovable, bool ignoreType) {
		// The type test applies only when ignoreType is false; masks are bit flags matched against
		// Movable.Type.
		if(!ignoreType && (mAttackDestructMask & collidingMovable.mType) == 0) {
			return false;
		}
		handleDestructibleByProjectile(velocity);
		return true;
	}

	public bool handleDestructibleByAttack(Movable collidingMovable) {
		if((mAttackDestructMask & collidingMovable.mType) == 0) {
			return false;
		}
		handleDestructibleByProjectile(collidingMovable.Velocity);
		return true;
	}
	
	
	/// <summary>
	/// Do the destruction calculation .
	/// This is split off because we reuse the same code for trampoline destructibles.
	/// </summary>
	/// <param name="collidingMovable">Colliding movable.</param>
	/// <param name="slope">Slope.</param>
	public DestroyType handleDestructible(Movable collidingMovable, float slope) {
		DestroyType destroyType = DestroyType.None;
		// The slope is the dot of the contact normal with up; below 0.7, which is about 45
		// degrees, the hit counts as a side hit.
		if(slope < 0.7f) {
			if((mSideDestructMask & collidingMovable.mType) == 0) {
				return destroyType;
			}
			destroyType = DestroyType.Side;
		} else {
			if((mTopDestructMask & collidingMovable.mType) == 0) {
				return destroyType;
			}
			destroyType = DestroyType.Above;
		}
		
		Rigidbody2D collidingRigidBody = collidingMovable._RigidBody;
		Vector2 velocity = collidingMovable.Velocity;
		
		if(destroyType == DestroyType.Side) {
			// The collision is treated as inelastic: mass 1 hitting at x = 10 against mMass 1
			// leaves x = 5. Top hits keep full velocity.
			velocity.x = collidingRigidBody.mass * velocity.x / (collidingRigidBody.mass + mMass);
		} 
		
		collidingRigidBody.velocity = velocity;
		handleDestructibleByProjectile(velocity);
		return destroyType;
	}
} // End of class Destructible
