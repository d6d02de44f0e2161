using System.Collections.Generic;
using UnityEngine;

// Keeps every instance made from a prefab; an inactive one is free for the next Spawn.
public static class ObjectPool
{
	static Dictionary<GameObject, List<GameObject>> pools = new Dictionary<GameObject, List<GameObject>>();

	static List<GameObject> GetPool(GameObject prefab)
	{
		List<GameObject> pool;
		if (!pools.TryGetValue(prefab, out pool))
		{
			pool = new List<GameObject>();
			pools.Add(prefab, pool);
		}
		return pool;
	}

	public static void Preload(GameObject prefab, int qty, Transform parent)
	{
		List<GameObject> pool = GetPool(prefab);
		for (int i = 0; i < qty; i++)
		{
			GameObject go = Object.Instantiate(prefab);
			go.transform.SetParent(parent);
			go.SetActive(false);
			pool.Add(go);
		}
	}

	public static GameObject Spawn(GameObject prefab, Vector3 pos, Quaternion rot)
	{
		List<GameObject> pool = GetPool(prefab);
		// Destroyed instances compare equal to null and are dropped.
		pool.RemoveAll(g => g == null);
		GameObject go = pool.Find(g => !g.activeInHierarchy);
		if (go == null)
		{
			go = Object.Instantiate(prefab);
			pool.Add(go);
		}
		go.transform.position = pos;
		go.transform.rotation = rot;
		go.SetActive(true);
		return go;
	}

	public static void Despawn(GameObject go)
	{
		go.SetActive(false);
	}
}
