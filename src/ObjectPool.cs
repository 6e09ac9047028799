/*
 * Reuses inactive copies of a prefab held in a queue instead of creating new ones each time.
 * Initialise must run first: it builds the queue and parks each copy, disabled, under the
 * manager's transform, where recycled objects also go.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
 
[System.Serializable]
public class ObjectPool
{
    public GameObject prefab;
    public int numberToInitialise;
    Queue<GameObject> pool;
    ObjectPoolManager poolManager;
 
    public int Count {
        get { return pool.Count; }
    }
 
    public void Initialise(ObjectPoolManager poolManager)
    {
        pool = new Queue<GameObject>();
        this.poolManager = poolManager;
 
        for (int i = 0; i < numberToInitialise; i++)
        {
            GameObject go = GameObject.Instantiate(prefab, Vector3.zero, Quaternion.identity);
            go.SetActive(false);
            go.transform.parent = poolManager.transform;
            pool.Enqueue(go);
        }
    }
 
    public GameObject InstantiateFromPool(Vector3 position, Quaternion rotation)
    {
        // An empty queue falls back to a fresh copy, which can still join the pool later through
        // RecycleToPool.
        if(pool.Count <= 0)
        {
			return GameObject.Instantiate(prefab, position, rotation);			
		}
        GameObject retObj = pool.Dequeue();  // get an object from the queue
        retObj.SetActive(true);
        retObj.transform.parent = null;        
        retObj.transform.position = position;
        retObj.transform.rotation = rotation;
        return retObj; // return the object that we've just obtained
    }
 
    public void RecycleToPool(GameObject obj)
    {
        // Guards against queuing one object twice, which would hand it out to two callers.
        if(pool.Contains(obj))
        {
			if(Application.isEditor)
				Debug.Log("No point recycling recycled obj");
			return;
		}
        obj.SetActive(false); // disable it so we don't see it flying around!
        obj.transform.parent = poolManager.transform;
        pool.Enqueue(obj); // recycling at its finest!
    }
}
