// Stands in for part of the Unity engine: UnityEngine.Events (UnityEvent, UnityAction) with runtime listeners only.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public class UnityEvent
    {
        [NonSerialized] List<UnityAction> m_Calls = new List<UnityAction>();

        public void AddListener(UnityAction call) => m_Calls.Add(call);
        /// <summary>
        /// Unlike Unity's UnityEvent, there is no RemoveListener for a single call.
        /// </summary>
        public void RemoveAllListeners() => m_Calls.Clear();
        public void Invoke()
        {
            foreach (var c in m_Calls.ToArray())
            {
                c?.Invoke();
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0>
    {
        [NonSerialized] List<UnityAction<T0>> m_Calls = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) => m_Calls.Add(call);
        public void RemoveAllListeners() => m_Calls.Clear();
        public void Invoke(T0 arg0)
        {
            foreach (var c in m_Calls.ToArray())
            {
                c?.Invoke(arg0);
            }
        }
    }
}
