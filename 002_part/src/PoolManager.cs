/*
 * Keeps one list of hidden instances per asset name. CreatePool fills a list asynchronously
 * through the asset manager. GetObjectFromPool takes the newest instance and shows it.
 * ReturnObjectToPool hides the instance, detaches it and stores it again; if its pool is gone, it
 * destroys it instead. DestoryPool destroys only what is still in a list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 对象池：按资源名缓存实例，实例名与资源名相同（不带"(Clone)"），池中对象处于隐藏状态
/// </summary>
public static class PoolManager
{
    private static Dictionary<string, List<GameObject>> _pools = new Dictionary<string, List<GameObject>>();

    /// <summary>
    /// Loads the asset through Root.Instance.AssetMgr and makes count hidden copies. onDone runs
    /// once they are in; a failed load leaves the pool empty.
    /// </summary>
    public static void CreatePool(string dataName, int count, Action onDone)
    {
        // Calling this again for a name that already has a list adds count more copies to the same
        // list.
        if (!_pools.ContainsKey(dataName))
            _pools[dataName] = new List<GameObject>();

        Root.Instance.AssetMgr.LoadBundleAsync(dataName, delegate(LoadObjectResult lor)
        {
            GameObject template = lor.Obj as GameObject;
            if (template == null)
                Debug.LogError("PoolManager.CreatePool failed! dataName : " + dataName);
            else if (_pools.ContainsKey(dataName))
            {
                for (int i = 0; i < count; i++)
                {
                    GameObject go = GameObject.Instantiate(template) as GameObject;
                    go.name = template.name;
                    go.SetActive(false);
                    FxObj fx = go.GetComponent<FxObj>();
                    if (fx != null)
                        fx.PoolName = dataName;
                    _pools[dataName].Add(go);
                }
            }

            if (onDone != null)
                onDone();
        }, null);
    }

    /// <summary>
    /// Shows and hands out a pooled copy; null when the pool is empty or unknown.
    /// </summary>
    public static GameObject GetObjectFromPool(string dataName)
    {
        List<GameObject> pool;
        if (!_pools.TryGetValue(dataName, out pool) || pool.Count == 0)
            return null;

        // Takes from the end, so the most recently returned instance is reused first and the
        // removal shifts nothing.
        GameObject go = pool[pool.Count - 1];
        pool.RemoveAt(pool.Count - 1);
        go.SetActive(true);
        return go;
    }

    public static void ReturnObjectToPool(string dataName, GameObject go)
    {
        if (go == null)
            return;
        go.SetActive(false);
        // Detaching means destroying the object's last parent does not take the pooled copy with
        // it.
        go.transform.parent = null;

        List<GameObject> pool;
        if (_pools.TryGetValue(dataName, out pool))
            pool.Add(go);
        else
            GameObject.Destroy(go);
    }

    public static void DestoryPool(string dataName)
    {
        List<GameObject> pool;
        if (!_pools.TryGetValue(dataName, out pool))
            return;
        // Only copies currently in the list are destroyed; copies still handed out are destroyed
        // later, when they are returned.
        for (int i = 0; i < pool.Count; i++)
            GameObject.Destroy(pool[i]);
        _pools.Remove(dataName);
    }
}
