using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps one ObjectPool per prefab. Pooled copies go back to their pool instead of being
/// destroyed; anything not made by a pool is destroyed as usual.
/// </summary>
public class ObjectPoolManager : Singleton<ObjectPoolManager>
{
    private readonly Dictionary<GameObject, ObjectPool> pools = new Dictionary<GameObject, ObjectPool>();
    // Copies currently out of their pool, and every copy a pool ever made.
    private readonly Dictionary<GameObject, ObjectPool> live = new Dictionary<GameObject, ObjectPool>();
    private readonly HashSet<GameObject> pooled = new HashSet<GameObject>();

    public static GameObject CreatePooled(GameObject prefab, Vector3 position, Quaternion rotation)
    {
        return Instance.Create(prefab, position, rotation);
    }

    public static void DestroyPooled(GameObject obj)
    {
        Instance.Recycle(obj);
    }

    public static void DestroyPooled(GameObject obj, float delay)
    {
        Instance.StartCoroutine(Instance.RecycleAfter(obj, delay));
    }

    /// <summary>
    /// Destroys every pool and every copy still in a pool.
    /// </summary>
    public void Purge()
    {
        foreach (ObjectPool pool in pools.Values)
        {
            if (pool != null)
            {
                Destroy(pool.gameObject);
            }
        }
        pools.Clear();
        live.Clear();
        pooled.Clear();
    }

    private GameObject Create(GameObject prefab, Vector3 position, Quaternion rotation)
    {
        ObjectPool pool;
        if (!pools.TryGetValue(prefab, out pool) || pool == null)
        {
            GameObject holder = new GameObject("Pool " + prefab.name);
            holder.transform.parent = transform;
            pool = holder.AddComponent<ObjectPool>();
            pool.Prefab = prefab;
            pools[prefab] = pool;
        }

        GameObject obj = pool.Instantiate(position, rotation);
        live[obj] = pool;
        pooled.Add(obj);
        return obj;
    }

    private void Recycle(GameObject obj)
    {
        if (obj == null)
        {
            return;
        }
        ObjectPool pool;
        if (live.TryGetValue(obj, out pool))
        {
            live.Remove(obj);
            if (pool != null)
            {
                pool.Recycle(obj);
            }
            else
            {
                Destroy(obj);
            }
        }
        else if (!pooled.Contains(obj))
        {
            // Not made by a pool.
            Destroy(obj);
        }
        // Otherwise it is already back in its pool.
    }

    private IEnumerator RecycleAfter(GameObject obj, float delay)
    {
        yield return new WaitForSeconds(delay);
        Recycle(obj);
    }
}
