using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Reuses copies of prefabs instead of instantiating and destroying them. Lives on its own
/// GameObject in the current scene (made on first use) and goes with the scene, taking the copies
/// kept under it.
/// </summary>
public class ObjectPool : MonoBehaviour
{
	private static ObjectPool sInstance;

	public static ObjectPool instance
	{
		get
		{
			if(sInstance == null)
			{
				sInstance = new GameObject("ObjectPool").AddComponent<ObjectPool>();
			}
			return sInstance;
		}
	}

	// Free copies per prefab, and the prefab each copy was made from.
	private Dictionary<GameObject, List<GameObject>> mPooled = new Dictionary<GameObject, List<GameObject>>();
	private Dictionary<GameObject, GameObject> mPrefabOf = new Dictionary<GameObject, GameObject>();

	void Awake()
	{
		if(sInstance == null)
		{
			sInstance = this;
		}
	}

	/// <summary>
	/// Returns a pooled copy of the prefab, or a new one, active under the parent. With
	/// resetTransform the copy takes the prefab's local position, rotation and scale; without it the
	/// caller places the copy itself.
	/// </summary>
	public GameObject GetObjectForType(GameObject prefab, Transform parent, bool resetTransform = true)
	{
		GameObject go = null;
		List<GameObject> list;
		if(mPooled.TryGetValue(prefab, out list))
		{
			// Copies destroyed with their old parent are dropped.
			while(go == null && list.Count > 0)
			{
				go = list[list.Count - 1];
				list.RemoveAt(list.Count - 1);
			}
		}

		if(go == null)
		{
			go = (GameObject)Instantiate(prefab);
			go.name = prefab.name;
			mPrefabOf[go] = prefab;
		}

		Transform trans = go.transform;
		trans.parent = parent;
		if(resetTransform)
		{
			Transform prefabTransform = prefab.transform;
			trans.localPosition = prefabTransform.localPosition;
			trans.localRotation = prefabTransform.localRotation;
			trans.localScale = prefabTransform.localScale;
		}
		go.SetActive(true);
		return go;
	}

	/// <summary>
	/// Deactivates the object and keeps it for reuse. With detach it also moves under the pool, out
	/// of its parent's hierarchy, so sweeps and shifts of that parent no longer reach it.
	/// </summary>
	public void PoolObject(GameObject go, bool detach = false)
	{
		go.SetActive(false);
		if(detach)
		{
			go.transform.parent = transform;
		}

		GameObject prefab;
		if(!mPrefabOf.TryGetValue(go, out prefab))
		{
			return;
		}

		List<GameObject> list;
		if(!mPooled.TryGetValue(prefab, out list))
		{
			list = new List<GameObject>();
			mPooled[prefab] = list;
		}
		// An object pooled twice (e.g. pooled in place, then swept) is kept once.
		if(!list.Contains(go))
		{
			list.Add(go);
		}
	}
}
