using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ObjectPool {
    public GameObject prefab;
    public List<GameObject> pool;
    Transform parent;
    public ObjectPool(GameObject prefab, int initialSize, Transform parent)
    {
        this.prefab = prefab;
        pool = new List<GameObject>();
        this.parent = parent;
        // The prefab itself is the first pooled item, so initialSize counts it and allocates one
        // fewer.
        pool.Add(prefab);
        prefab.SetActive(false);
        for (int i = 0; i < initialSize - 1; i++)
        {
            AllocateInstance();
        }
    }

    public GameObject GetInstance()
    {
        // An empty pool grows by one instead of failing.
        if (pool.Count == 0)
        {
            AllocateInstance();
        }

        // Get the instance from the end of the list to avoid shifting the other items to the left (removing from the beginning)
        int i = pool.Count - 1;
        GameObject instance = pool[i];

        pool.RemoveAt(i);
        instance.SetActive(true);

        return instance;
    }

    public void ReturnInstance(GameObject instance)
    {
        // Nothing stops the same instance being returned twice and pooled twice.
        instance.SetActive(false);
        pool.Add(instance);
    }

    protected virtual GameObject AllocateInstance()
    {
        GameObject go = GameObject.Instantiate(prefab, parent);
        // Clones sit at the prefab's sibling index, keeping their draw order under parent.
        go.transform.SetSiblingIndex(prefab.transform.GetSiblingIndex());
        go.name = prefab.name;
        go.SetActive(false);
        pool.Add(go);
        return go;
    }

}
