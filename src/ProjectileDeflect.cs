/*
 * Reacts to its Projectile being deflected. It spawns an optional effect at the projectile's
 * position. When mSplitBullet is set, it replaces the projectile with two pooled single bullets
 * copied from it, one deflected again, then pools itself.
 */
using UnityEngine;

public class ProjectileDeflect : MonoBehaviour {
	public GameObject mSingleBulletPrefab;
	public GameObject mBulletDeflectEffectPrefab;
	
	private Projectile mProjectile;
	
	public bool mSplitBullet;
	
	void Awake() {
		mProjectile = GetComponent<Projectile>();
		mProjectile.EvtOnBeingDeflect += onDeflect;
	}
	
	/// <summary>
	/// Projectile.deflect raises this before changing the velocity, so both copies start from the
	/// pre-deflection course and direction.
	/// </summary>
	public void onDeflect() {
		if(mBulletDeflectEffectPrefab){
			GameObject effect = ObjectPool.instance.GetObjectForType(mBulletDeflectEffectPrefab, mProjectile.mTransform.parent, false);
			effect.transform.localPosition = mProjectile.mTransform.localPosition;
		}
		
		if (mSplitBullet) {
			GameObject left = ObjectPool.instance.GetObjectForType(mSingleBulletPrefab, mProjectile.mTransform.parent, false);
			Projectile pLeft = left.GetComponent<Projectile>();
			pLeft.copy(mProjectile);
			
			GameObject right = ObjectPool.instance.GetObjectForType(mSingleBulletPrefab, mProjectile.mTransform.parent, false);
			Projectile pRight = right.GetComponent<Projectile>();
			pRight.copy(mProjectile);
			// Only the right copy is deflected, so the pair diverge, provided the single-bullet
			// prefab is deflectable.
			pRight.deflect();
			
			ObjectPool.instance.PoolObject(gameObject, true);
		}
	}
}
