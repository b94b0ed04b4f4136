using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Hands out copies of the prefab of a given name and keeps returned ones for reuse.
/// </summary>
public class ObjectPool : MonoBehaviour
{
    public static ObjectPool instance;
    public GameObject[] objectPrefabs;
    private Dictionary<string, List<GameObject>> pooledObjects = new Dictionary<string, List<GameObject>>();

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// A pooled copy when there is one, else a new copy unless onlyPooled; null when neither.
    /// </summary>
    public GameObject GetObjectForType(string objectType, bool onlyPooled, bool active)
    {
        List<GameObject> pool;
        if (pooledObjects.TryGetValue(objectType, out pool) && pool.Count > 0)
        {
            GameObject pooledObject = pool[pool.Count - 1];
            pool.RemoveAt(pool.Count - 1);
            pooledObject.SetActive(active);
            return pooledObject;
        }
        if (onlyPooled)
        {
            return null;
        }
        for (int i = 0; i < objectPrefabs.Length; i++)
        {
            if (objectPrefabs[i].name == objectType)
            {
                GameObject newObject = Instantiate(objectPrefabs[i]);
                newObject.name = objectType;
                newObject.SetActive(active);
                return newObject;
            }
        }
        return null;
    }

    /// <summary>
    /// After delay seconds the object is deactivated and kept for reuse.
    /// </summary>
    public void PoolObject(GameObject obj, float delay)
    {
        StartCoroutine(Pool(obj, delay));
    }

    IEnumerator Pool(GameObject obj, float delay)
    {
        if (delay > 0f)
        {
            yield return new WaitForSeconds(delay);
        }
        obj.SetActive(false);
        if (!pooledObjects.ContainsKey(obj.name))
        {
            pooledObjects[obj.name] = new List<GameObject>();
        }
        pooledObjects[obj.name].Add(obj);
    }
}
