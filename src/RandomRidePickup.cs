/*
 * A one-frame spawner. When rides may spawn, it places a random ride pickup at its own spot and
 * pools itself. A null prefab skips the pooling, so it tries again next frame.
 */
using UnityEngine;

public class RandomRidePickup : MonoBehaviour {

	void LateUpdate() {
        if (GameManager.instance.CanSpawnRide)
        {
            GameObject ridePrefab = GameManager.instance.getRandomRidePickupPrefab();
            if (ridePrefab == null)
                return;
            var trans = transform;
            GameObject spawned = ObjectPool.instance.GetObjectForType(ridePrefab, trans.parent);
            spawned.transform.localPosition = trans.localPosition;
        }
        ObjectPool.instance.PoolObject(gameObject);
	}
}
