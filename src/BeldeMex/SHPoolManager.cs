/*
 * Keeps one pool of inactive clones per prefab name. GetObject creates the pool on first use and
 * hands out a clone. Recycle finds the pool again from the clone's name, reparents the clone under
 * this manager and deactivates it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BeldeMex
{
    public class SHPoolManager : MonoBehaviour
    {
        public static SHPoolManager Get;
        private void Awake()
        {
            Get = this;
        }

        Dictionary<string, SHPool> _allPool = new Dictionary<string, SHPool>();

        public GameObject GetObject(GameObject obj)
        {
            if (!_allPool.ContainsKey(obj.name))
            {
                _allPool.Add(obj.name, new SHPool(obj));
            }
            return _allPool[obj.name].Get();
        }

        public void Recycle(GameObject obj)
        {
            // Clones are named prefab name, '_', counter, so the text before the first '_' is the
            // pool key; prefab names must hold no '_' for their clones to find their pool, and
            // unmatched objects are destroyed.
            string key = obj.name.Split('_')[0];
            if (_allPool.ContainsKey(key))
            {
                _allPool[key].Recycle(obj, transform);
            }
            else
            {
                Debug.LogError("不存在的key:" + key);
                DestroyImmediate(obj);
            }
        }
    }

    public class SHPool
    {
        private GameObject obj;
        private List<GameObject> pools;
        private int count;

        public SHPool(GameObject _obj)
        {
            obj = _obj;
            pools = new List<GameObject>();
            // The prefab itself is deactivated, so clones start inactive until Get turns them on.
            obj.SetActive(false);
            count = 0;
        }

        public GameObject Get()
        {
            GameObject target;
            if (pools.Count == 0)
            {
                target = GameObject.Instantiate(obj);
                target.name = obj.name + "_" + count;
                count++;
            }
            else
            {
                // Takes the oldest returned object first.
                target = pools[0];
                pools.RemoveAt(0);
            }
            target.SetActive(true);
            return target;
        }

        public void Recycle(GameObject _obj, Transform par)
        {
            _obj.transform.SetParent(par);
            _obj.SetActive(false);
            pools.Add(_obj);
        }

        public void Dispose()
        {
            pools.Clear();
        }
    }
}
