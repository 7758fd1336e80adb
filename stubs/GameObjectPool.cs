// Stand-in for GameObjectPool (an object pool). Copies of the prefab are made on demand, up to
// capacity; an inactive copy is free, Spawn activates one and Destroy deactivates it again.
using System;
using System.Collections.Generic;
using UnityEngine;

public class GameObjectPool
{
    private readonly GameObject prefab;
    private readonly uint capacity;
    private readonly Action<GameObject> initAction;
    private readonly List<GameObject> copies = new List<GameObject>();

    public GameObjectPool(GameObject prefab, uint capacity, Action<GameObject> initAction, bool setActiveRecursively)
    {
        this.prefab = prefab;
        this.capacity = capacity;
        this.initAction = initAction;
    }

    /// <summary>A free copy, activated; null once capacity copies are in use.</summary>
    public GameObject Spawn()
    {
        GameObject go = Take();
        if (null != go)
        {
            go.SetActive(true);
        }
        return go;
    }

    public GameObject Spawn(Vector3 position, Quaternion rotation)
    {
        GameObject go = Take();
        if (null != go)
        {
            go.transform.position = position;
            go.transform.rotation = rotation;
            go.SetActive(true);
        }
        return go;
    }

    private GameObject Take()
    {
        copies.RemoveAll(c => c == null);
        GameObject free = copies.Find(c => !c.activeSelf);
        if (null == free && copies.Count < capacity)
        {
            free = (GameObject)UnityEngine.Object.Instantiate(prefab);
            free.SetActive(false);
            copies.Add(free);
            if (null != initAction)
            {
                initAction(free);
            }
        }
        return free;
    }

    /// <summary>Takes the copy back: it is deactivated.</summary>
    public void Destroy(GameObject go)
    {
        if (null != go)
        {
            go.SetActive(false);
        }
    }

    public void ForEach(Action<GameObject> action, bool activeOnly)
    {
        foreach (GameObject go in copies.ToArray())
        {
            if (null != go && (!activeOnly || go.activeSelf))
            {
                action(go);
            }
        }
    }
}
