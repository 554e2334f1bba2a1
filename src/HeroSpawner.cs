/*
 * On its first late update, spawns a pooled hero at this marker's position, makes it GameManager's
 * hero, and pools the marker.
 */
using UnityEngine;

public class HeroSpawner : MonoBehaviour {

	private void LateUpdate() {
		Transform trans = transform;
		GameObject heroInstance = ObjectPool.instance.GetObjectForType(GameManager.instance.mFoot, trans.parent);
		heroInstance.transform.localPosition = trans.localPosition;
		// Change hero reference
		GameManager.instance.mHero = heroInstance.GetComponent<Movable>();
		ObjectPool.instance.PoolObject(gameObject);
	}
}
