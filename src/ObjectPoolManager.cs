/*
 * Keeps pools of inactive copies of the objects listed in itemsToPool, made when it wakes, and
 * hands out an unused one by pool name or by the tag of the pooled object. A pool that is all in
 * use grows by one when it may expand, and gives null when it may not.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObjectPoolManager : Singleton<ObjectPoolManager>
{
    public List<ObjectPoolItem> itemsToPool;
    private Dictionary<ObjectPoolItem, List<GameObject>> pooledObjects;

    void Awake()
    {
        pooledObjects = new Dictionary<ObjectPoolItem, List<GameObject>>();
        foreach (ObjectPoolItem item in itemsToPool)
        {
            List<GameObject> pool = new List<GameObject>();
            for (int i = 0; i < item.amountToPool; i++)
            {
                pool.Add(createPooledObject(item));
            }
            pooledObjects.Add(item, pool);
        }
    }

    public GameObject GetPooledObjectByName(string poolName, bool active)
    {
        return getPooledObject(itemsToPool.Find(item => item.poolName == poolName), active);
    }

    public GameObject GetPooledObjectByTag(string tag, bool active)
    {
        return getPooledObject(itemsToPool.Find(item => item.objectToPool.tag == tag), active);
    }

    private GameObject getPooledObject(ObjectPoolItem item, bool active)
    {
        if (item == null)
        {
            return null;
        }
        List<GameObject> pool = pooledObjects[item];
        GameObject obj = pool.Find(pooled => !pooled.activeInHierarchy);
        if (obj == null && item.shouldExpand)
        {
            obj = createPooledObject(item);
            pool.Add(obj);
        }
        if (obj != null && active)
        {
            obj.SetActive(true);
        }
        return obj;
    }

    private GameObject createPooledObject(ObjectPoolItem item)
    {
        GameObject obj = Instantiate(item.objectToPool);
        obj.SetActive(false);
        return obj;
    }
}
