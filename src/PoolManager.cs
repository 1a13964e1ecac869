/*
 * Pools of objects made from ContentAssistant's prefabs: GetObject hands out a free one of that
 * name (or a new one), active; PoolObject.ReturnToPool gives it back.
 */
using System.Collections.Generic;
using UnityEngine;

public class PoolManager : MonoBehaviour
{
    public static PoolManager main;

    readonly Dictionary<string, Stack<PoolObject>> mFree = new Dictionary<string, Stack<PoolObject>>();

    void Awake()
    {
        main = this;
    }

    public GameObject GetObject(string objectName)
    {
        Stack<PoolObject> free;
        PoolObject pooled = null;
        if (mFree.TryGetValue(objectName, out free))
            while (free.Count > 0 && !pooled)
                pooled = free.Pop();
        if (!pooled)
        {
            GameObject created = ContentAssistant.main.GetItem(objectName);
            if (!created)
                return null;
            pooled = created.GetComponent<PoolObject>() ?? created.AddComponent<PoolObject>();
            pooled.PoolName = objectName;
        }
        pooled.transform.SetParent(transform, false);
        pooled.gameObject.SetActive(true);
        return pooled.gameObject;
    }

    public void Return(PoolObject pooled)
    {
        pooled.gameObject.SetActive(false);
        pooled.transform.SetParent(transform, false);
        Stack<PoolObject> free;
        if (!mFree.TryGetValue(pooled.PoolName, out free))
            mFree[pooled.PoolName] = free = new Stack<PoolObject>();
        if (!free.Contains(pooled))
            free.Push(pooled);
    }

    /// <summary>
    /// The object of that pool to look at without handing it out: its prefab.
    /// </summary>
    public GameObject GetObjectToExplore(string objectName)
    {
        return ContentAssistant.main.GetPrefab(objectName);
    }
}

// The pools' namespace, which the HUD's colour-goals bar opens.
namespace ObjectsPool
{
}
