/*
 * A publish-subscribe hub: handlers register under the int value of a key, and Send calls each of
 * them with that int and the arguments.
 */
using System;
using System.Collections.Generic;

namespace Ixberex
{
    public delegate void OnEvent(int key, params object[] param);

    /// <summary>Events keyed by the int value of an enum; several handlers a key.</summary>
    public class EventSystem : TSingleton<EventSystem>
    {
        private static readonly object[] s_NoArgs = new object[0];
        private readonly Dictionary<int, List<OnEvent>> m_Handlers = new Dictionary<int, List<OnEvent>>();

        public void Register<T>(T key, OnEvent handler)
        {
            if (handler == null)
            {
                return;
            }
            // Enums and ints convert alike, so CreditEventID.OnCreditPtUpdate and 1007 reach the
            // same handlers, and keys of different enums with equal values share handlers.
            int id = Convert.ToInt32(key);
            List<OnEvent> list;
            if (!m_Handlers.TryGetValue(id, out list))
            {
                list = new List<OnEvent>();
                m_Handlers[id] = list;
            }
            // A handler already registered for the key is not added again, so it runs once per
            // Send.
            if (!list.Contains(handler))
            {
                list.Add(handler);
            }
        }

        public void UnRegister<T>(T key, OnEvent handler)
        {
            List<OnEvent> list;
            if (m_Handlers.TryGetValue(Convert.ToInt32(key), out list))
            {
                list.Remove(handler);
            }
        }

        public void Send<T>(T key, params object[] param)
        {
            int id = Convert.ToInt32(key);
            List<OnEvent> list;
            if (!m_Handlers.TryGetValue(id, out list) || list.Count == 0)
            {
                return;
            }
            // Iterates a snapshot so handlers may register or unregister during Send; a handler
            // removed earlier in the same Send is skipped by the Contains check.
            OnEvent[] copy = list.ToArray();
            for (int i = 0; i < copy.Length; i++)
            {
                if (!list.Contains(copy[i]))
                {
                    continue;
                }
                copy[i](id, param ?? s_NoArgs);
            }
        }
    }
}
