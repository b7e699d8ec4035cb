/*
 * _free lists the inactive instances of each prefab, and _prefabOf maps every instance the pool
 * made back to its prefab. ReleaseObject deactivates such an instance and adds it to its prefab's
 * list. It destroys any object the pool did not make.
 */
using System.Collections.Generic;
using UnityEngine;

// Reuses the instances of prefabs: Load takes a released one or makes a new one (none past maxCount alive, if given).
public static class PrefabsToGameObjectsPool
{
    private static readonly Dictionary<GameObject, List<GameObject>> _free = new Dictionary<GameObject, List<GameObject>>();
    private static readonly Dictionary<GameObject, GameObject> _prefabOf = new Dictionary<GameObject, GameObject>();

    public static GameObject Load(GameObject prefab, Vector3 position, Quaternion rotation, int maxCount = 0)
    {
        List<GameObject> free;
        if (!_free.TryGetValue(prefab, out free))
            _free[prefab] = free = new List<GameObject>();
        // Drops released instances that Unity has destroyed since.
        free.RemoveAll(go => go == null);
        GameObject obj;
        if (free.Count > 0) {
            // The most recently released instance is reused first.
            obj = free[free.Count - 1];
            free.RemoveAt(free.Count - 1);
            obj.transform.position = position;
            obj.transform.rotation = rotation;
        } else {
            // Counts every existing instance of this prefab, in use or not. The limit is only
            // checked when none is free, so with maxCount 3 and three in use the call returns
            // null.
            int alive = 0;
            foreach (KeyValuePair<GameObject, GameObject> kv in _prefabOf)
                if (kv.Value == prefab && kv.Key != null)
                    alive++;
            if (maxCount > 0 && alive >= maxCount)
                return null;
            obj = Object.Instantiate(prefab, position, rotation);
            _prefabOf[obj] = prefab;
        }
        obj.SetActive(true);
        return obj;
    }

    public static void ReleaseObject(GameObject obj)
    {
        GameObject prefab;
        if (!_prefabOf.TryGetValue(obj, out prefab)) {
            Object.Destroy(obj);
            return;
        }
        obj.SetActive(false);
        // Guards against a double release listing the same object twice.
        if (!_free[prefab].Contains(obj))
            _free[prefab].Add(obj);
    }
}
