/*
 * Two lazy singleton bases keyed by the concrete type T, so each subclass gets its own static
 * instance. TSingleton builds a plain object with new() on first access of S and then calls
 * OnSingletonInit. TMonoSingleton looks for a live component in the scene, then loads a Resources
 * prefab named after T, then falls back to a bare GameObject.
 */
using UnityEngine;

namespace Ixberex
{
    /// <summary>Plain singleton, created on first use; OnSingletonInit runs once after creation.</summary>
    public class TSingleton<T> where T : TSingleton<T>, new()
    {
        private static T s_Instance;

        public static T S
        {
            get
            {
                if (s_Instance == null)
                {
                    s_Instance = new T();
                    s_Instance.OnSingletonInit();
                }
                return s_Instance;
            }
        }

        public virtual void OnSingletonInit()
        {
        }
    }

    /// <summary>Scene singleton: the live instance, else a copy of the Resources prefab named T, else a new GameObject with T.</summary>
    public class TMonoSingleton<T> : MonoBehaviour where T : TMonoSingleton<T>
    {
        private static T s_Instance;
        private static bool s_Creating;

        public static T S
        {
            get
            {
                // Unity's overloaded null test treats a destroyed instance as missing, so that
                // instance is looked up again or rebuilt.
                if (s_Instance != null)
                {
                    return s_Instance;
                }
                s_Instance = FindObjectOfType<T>();
                // While a creation is running, a nested call to S returns what the scene search
                // found, possibly null, rather than making a second instance.
                if (s_Instance != null || s_Creating)
                {
                    return s_Instance;
                }
                s_Creating = true;
                try
                {
                    string name = typeof(T).Name;
                    GameObject prefab = Resources.Load<GameObject>(name);
                    if (prefab != null)
                    {
                        GameObject go = Instantiate(prefab);
                        go.name = name;
                        s_Instance = go.GetComponent<T>();
                    }
                    if (s_Instance == null)
                    {
                        s_Instance = new GameObject(name).AddComponent<T>();
                    }
                }
                finally
                {
                    s_Creating = false;
                }
                return s_Instance;
            }
        }
    }
}
