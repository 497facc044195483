using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Keeps recycled objects per prefab so Spawn reuses them instead of instantiating. Objects are
/// known by their GameObject, so any of their components can be passed to Recycle.
/// </summary>
public class ObjectPool : MonoBehaviour {
	private static ObjectPool _Instance;

	private Dictionary<GameObject, List<GameObject>> pooledObjects = new Dictionary<GameObject, List<GameObject>>();
	private Dictionary<GameObject, GameObject> spawnedObjects = new Dictionary<GameObject, GameObject>();

	private static ObjectPool Instance {
		get {
			// The container is made on first use and outlives scene loads, so objects kept in it
			// are not lost when the scene that was active at the time unloads.
			if (_Instance == null) {
				_Instance = new GameObject("ObjectPool").AddComponent<ObjectPool>();
				DontDestroyOnLoad(_Instance.gameObject);
			}
			return _Instance;
		}
	}

	public static void CreatePool<T>(T prefab) where T : Component {
		if (!Instance.pooledObjects.ContainsKey(prefab.gameObject))
			Instance.pooledObjects.Add(prefab.gameObject, new List<GameObject>());
	}

	/// <summary>
	/// Takes a recycled object when the prefab's pool has one, else instantiates the prefab. The
	/// position and rotation are in world space.
	/// </summary>
	public static T Spawn<T>(T prefab, Vector3 position, Quaternion rotation, Transform parent) where T : Component {
		CreatePool(prefab);
		List<GameObject> list = Instance.pooledObjects[prefab.gameObject];
		T obj = null;
		// Objects destroyed while they waited in the pool are skipped.
		while (obj == null && list.Count > 0) {
			GameObject go = list[list.Count - 1];
			list.RemoveAt(list.Count - 1);
			if (go != null)
				obj = go.GetComponent<T>();
		}

		if (obj != null) {
			obj.transform.SetParent(parent, false);
			obj.transform.position = position;
			obj.transform.rotation = rotation;
		} else {
			obj = Instantiate(prefab, position, rotation, parent);
		}

		Instance.spawnedObjects[obj.gameObject] = prefab.gameObject;
		obj.gameObject.SetActive(true);
		return obj;
	}

	/// <summary>
	/// Deactivates a spawned object and keeps it in the pool container for the next Spawn. An
	/// object already in the pool is left as it is; one that no pool spawned is destroyed.
	/// </summary>
	public static void Recycle<T>(T obj) where T : Component {
		GameObject go = obj.gameObject;
		GameObject prefab;
		if (Instance.spawnedObjects.TryGetValue(go, out prefab)) {
			Instance.spawnedObjects.Remove(go);
			Instance.pooledObjects[prefab].Add(go);
			go.SetActive(false);
			go.transform.SetParent(Instance.transform, false);
		} else if (go.transform.parent != Instance.transform) {
			Destroy(go);
		}
	}

	//! The number of recycled objects waiting in the prefab's pool.
	public static int Count<T>(T prefab) where T : Component {
		List<GameObject> list;
		if (Instance.pooledObjects.TryGetValue(prefab.gameObject, out list))
			return list.Count;
		return 0;
	}
}
