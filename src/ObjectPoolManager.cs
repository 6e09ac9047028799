using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pools of reusable instances, one per prefab, made on demand. Pooled objects wait switched off
/// as children of this object, which is made in the scene on first use, so the pools go with the
/// scene.
/// </summary>
public class ObjectPoolManager : SolvaraMonoSingleton<ObjectPoolManager>
{
	#region Variables

	private readonly Dictionary<GameObject, ObjectPool> _poolsByPrefab = new Dictionary<GameObject, ObjectPool>();
	// The pool each handed-out instance goes back to.
	private readonly Dictionary<GameObject, ObjectPool> _poolsByInstance = new Dictionary<GameObject, ObjectPool>();

	#endregion

	#region Methods

	/// <summary>
	/// Makes the prefab's pool with count instances; does nothing when the pool exists.
	/// </summary>
	public static void CreatePool(GameObject prefab, int count)
	{
		Instance.GetPool(prefab, count);
	}

	public static GameObject InstantiateGO(GameObject prefab)
	{
		return InstantiateGO(prefab, prefab.transform.position, prefab.transform.rotation);
	}

	public static GameObject InstantiateGO(GameObject prefab, Vector3 position, Quaternion rotation)
	{
		ObjectPoolManager manager = Instance;
		ObjectPool pool = manager.GetPool(prefab, 0);
		if (pool.Count == 0)
		{
			// An empty pool grows by one instance made and switched off like those made at
			// creation, since pooled effects skip their first OnEnable.
			pool.RecycleToPool(Instantiate(prefab, Vector3.zero, Quaternion.identity));
		}
		GameObject go = pool.InstantiateFromPool(position, rotation);
		manager._poolsByInstance[go] = pool;
		return go;
	}

	/// <summary>
	/// Switches the object off and queues it in its pool; an object from no pool is destroyed.
	/// </summary>
	public static void RecycleToPool(GameObject go)
	{
		ObjectPoolManager manager = Reference;
		ObjectPool pool;
		if (manager == null || !manager._poolsByInstance.TryGetValue(go, out pool))
		{
			Destroy(go);
			return;
		}
		pool.RecycleToPool(go);
	}

	public static void RecycleToPool(GameObject go, float delay)
	{
		Instance.StartCoroutine(RecycleToPoolCoroutine(go, delay));
	}

	private static IEnumerator RecycleToPoolCoroutine(GameObject go, float delay)
	{
		yield return new WaitForSeconds(delay);
		// Skipped when the object is gone or already back in its pool.
		if (go != null && go.activeSelf)
		{
			RecycleToPool(go);
		}
	}

	private ObjectPool GetPool(GameObject prefab, int count)
	{
		ObjectPool pool;
		if (!_poolsByPrefab.TryGetValue(prefab, out pool))
		{
			pool = new ObjectPool();
			pool.prefab = prefab;
			pool.numberToInitialise = count;
			pool.Initialise(this);
			_poolsByPrefab.Add(prefab, pool);
		}
		return pool;
	}

	#endregion
}
