using System;
using System.Collections.Generic;
using UnityEngine;

namespace Ixberex
{
    /// <summary>Repeating timers on Time.time; the tick gets how many times it has fired (1, 2, ...).</summary>
    public class Timer : TMonoSingleton<Timer>
    {
        private class TimerItem
        {
            public int id;
            public Action<int> tick;
            public float interval;
            public int count;
            public int fired;
            public float next;
        }

        private readonly List<TimerItem> m_Items = new List<TimerItem>();
        private int m_NextId = 1;

        /// <summary>Calls tick every interval seconds, count times (-1 for ever); returns the id for Cancel (ids start at 1).</summary>
        public int Post2Really(Action<int> tick, float interval, int count)
        {
            var item = new TimerItem { id = m_NextId++, tick = tick, interval = interval, count = count, next = Time.time + interval };
            m_Items.Add(item);
            return item.id;
        }

        public void Cancel(int id)
        {
            m_Items.RemoveAll(t => t.id == id);
        }

        private void Update()
        {
            TimerItem[] items = m_Items.ToArray();
            foreach (var item in items)
            {
                while (m_Items.Contains(item) && Time.time >= item.next)
                {
                    item.fired++;
                    item.next += item.interval;
                    if (item.count >= 0 && item.fired >= item.count)
                    {
                        m_Items.Remove(item);
                    }
                    if (item.tick != null)
                    {
                        item.tick(item.fired);
                    }
                    if (item.interval <= 0)
                    {
                        break;
                    }
                }
            }
        }
    }

    /// <summary>Named pools of inactive copies of a prefab.</summary>
    public class GameObjectPoolMgr : TMonoSingleton<GameObjectPoolMgr>
    {
        private class Pool
        {
            public GameObject prefab;
            public int maxCount;
            public readonly Stack<GameObject> free = new Stack<GameObject>();
        }

        private readonly Dictionary<string, Pool> m_Pools = new Dictionary<string, Pool>();

        /// <summary>Adds a pool; copies are made on demand and up to maxCount recycled ones are kept.</summary>
        public void AddPool(string poolName, GameObject prefab, int initCount, int maxCount)
        {
            Pool pool;
            if (m_Pools.TryGetValue(poolName, out pool))
            {
                // A pool whose prefab was destroyed with its owner takes the new one.
                if (pool.prefab == null)
                {
                    pool.prefab = prefab;
                }
                return;
            }
            m_Pools[poolName] = new Pool { prefab = prefab, maxCount = Mathf.Max(maxCount, initCount) };
        }

        public GameObject Allocate(string poolName)
        {
            Pool pool;
            if (!m_Pools.TryGetValue(poolName, out pool))
            {
                Log.e("GameObjectPoolMgr: no pool " + poolName);
                return null;
            }
            GameObject go = null;
            while (go == null && pool.free.Count > 0)
            {
                go = pool.free.Pop();
            }
            if (go == null)
            {
                if (pool.prefab == null)
                {
                    Log.e("GameObjectPoolMgr: pool " + poolName + " lost its prefab");
                    return null;
                }
                go = Instantiate(pool.prefab);
                go.name = poolName;
            }
            go.SetActive(true);
            return go;
        }

        /// <summary>Deactivates the object and keeps it in its pool (by name), or destroys it when the pool is full or unknown.</summary>
        public void Recycle(GameObject go)
        {
            if (go == null)
            {
                return;
            }
            Pool pool;
            if (m_Pools.TryGetValue(go.name, out pool) && pool.free.Contains(go))
            {
                return;
            }
            if (pool == null || pool.free.Count >= pool.maxCount)
            {
                Destroy(go);
                return;
            }
            go.SetActive(false);
            go.transform.SetParent(transform, false);
            pool.free.Push(go);
        }

        public void RemovePool(string poolName, bool destroyObjects)
        {
            Pool pool;
            if (!m_Pools.TryGetValue(poolName, out pool))
            {
                return;
            }
            m_Pools.Remove(poolName);
            if (destroyObjects)
            {
                foreach (var go in pool.free)
                {
                    if (go != null)
                    {
                        Destroy(go);
                    }
                }
            }
        }
    }

    /// <summary>Effects as named objects at a place, removed after the given seconds (no art).</summary>
    public class EffectMgr : TSingleton<EffectMgr>
    {
        public GameObject ShowEffect(string effectName, Vector3 position, float seconds)
        {
            GameObject go = new GameObject(effectName);
            go.transform.position = position;
            UnityEngine.Object.Destroy(go, seconds);
            return go;
        }

        public GameObject ShowUIEffect(string effectName, Vector3 position, float seconds)
        {
            GameObject go = new GameObject(effectName);
            UIRoot root = TMonoSingleton<UIRoot>.S;
            if (root != null && root.panelRoot != null)
            {
                go.transform.SetParent(root.panelRoot, false);
            }
            go.transform.position = position;
            UnityEngine.Object.Destroy(go, seconds);
            return go;
        }
    }

    /// <summary>Analytics events, recorded through Log when the data-analysis settings are enabled.</summary>
    public class DataAnalysisMgr : TMonoSingleton<DataAnalysisMgr>
    {
        public void CustomEvent(string key, string value)
        {
            DataAnalysisConfig config = SDKConfig.S.dataAnalysisConfig;
            if (config != null && config.isEnable)
            {
                Log.i("DataAnalysis " + key + ": " + value);
            }
        }
    }

    /// <summary>Short tips for the player; the last one is kept for the screen.</summary>
    public class FloatMessage : TSingleton<FloatMessage>
    {
        public string LastMsg { get; private set; }

        public void ShowMsg(string msg)
        {
            LastMsg = msg;
            Log.i("FloatMessage: " + msg);
        }
    }
}
