/*
 * Keeps inactive copies of one prefab for reuse. Instantiate takes a parked object from the queue
 * when there is one, and clones Prefab only when the queue is empty. Recycle deactivates an object
 * and parks it under the pool's own transform.
 */
using UnityEngine;
using System.Collections.Generic;

public class ObjectPool : MonoBehaviour
{
    GameObject prefab;
    Queue<GameObject> pool;

    public GameObject Prefab { get => prefab; set => prefab = value; }
    public int Count { get => pool.Count; }
    
    public void Awake()
    {
        pool = new Queue<GameObject>();
    }

    public GameObject Instantiate(Vector3 position, Quaternion rotation)
    {
        GameObject result;
        // Prefab must be set before this branch runs, because it is the only path that creates new
        // objects.
        if (pool.Count < 1)
        {
            result = GameObject.Instantiate(prefab, position, rotation);
        }
        else
        {
            result = pool.Dequeue();
            result.transform.parent = null;
            result.transform.position = position;
            result.transform.rotation = rotation;
            result.SetActiveRecursively(true);
            // Unity runs Start only once per object, so reused objects get it sent again to
            // reinitialise.
            result.SendMessage("Start", SendMessageOptions.DontRequireReceiver);
        }

        return result;
    }

    public void Recycle(GameObject obj)
    {
        obj.active = false;
        obj.transform.parent = gameObject.transform;
        pool.Enqueue(obj);
    }
}
