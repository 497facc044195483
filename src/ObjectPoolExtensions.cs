using UnityEngine;

/// <summary>
/// Extension wrappers so pooling reads as prefab.Spawn() and obj.Recycle(); each call forwards to
/// ObjectPool unchanged.
/// </summary>
public static class ObjectPoolExtensions {
	//! Creates a pool for the game object (prefab) passed in. The pool circumvents the instantiate function and provides efficient instantiation of a game object through the function 'Spawn' and 'Recycle'.
	public static void CreatePool<T>(this T prefab) where T : Component {
		ObjectPool.CreatePool<T>(prefab);
	}
	
	/*! Spawns a game object (of Type T) from the pool at a position relative to the world. If a pool hasn't been created yet for the type specified an attmept to create
	 one will be made using the passed in prefab, if the pool cannot not be created null is returned.*/
	public static T Spawn<T>(this T prefab, Vector3 position, Quaternion rotation, Transform parent) where T : Component {
		return ObjectPool.Spawn<T>(prefab,position,rotation,parent);
	}
	
	
	//! Spawns a game object (of Type T) from a pool at a position relative to the world.
	public static T Spawn<T>(this T prefab, Vector3 position, Transform parent) where T : Component {
		// Overloads without a rotation pass Quaternion.identity, and those without a parent pass
		// null, which places the object at scene root.
		return ObjectPool.Spawn<T>(prefab,position,Quaternion.identity,parent);
	}
	
	//! Spawns a game object (of Type T) at a position and rotation relative to the world
	public static T Spawn<T>(this T prefab, Vector3 position, Quaternion rotation) where T : Component {
		return ObjectPool.Spawn<T>(prefab,position,rotation,null);
	}
	
	//! Spawns a game object (of Type T) at a position relative to the world
	public static T Spawn<T>(this T prefab, Vector3 position) where T : Component {
		return ObjectPool.Spawn<T>(prefab,position,Quaternion.identity,null);
	}
	
	//! Spawns a game object (of Type T) from the pool at scene root
	public static T Spawn<T>(this T prefab) where T : Component {
		return ObjectPool.Spawn<T>(prefab,Vector3.zero,Quaternion.identity,null);
	}
	
	//! Recycles the Component passed in and parents it to the original pool container
	public static void Recycle<T>(this T obj) where T : Component {
		ObjectPool.Recycle<T>(obj);
	}
	
	//! Gets the number of objects in the pool that are available for "recycling".
	public static int Count<T>(T prefab) where T : Component {
		return ObjectPool.Count<T>(prefab);
	}
}
