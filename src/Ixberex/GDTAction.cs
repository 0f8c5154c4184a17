/*
 * Singleton that forwards each action log call to one shared IGDTActionInstance, built as the
 * Android implementation on first use. Init is empty, so no setup call is needed first.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Ixberex
{
    public class GDTAction : TSingleton<GDTAction>
    {
        public override void OnSingletonInit()
        {
            Log.i("GDTAction Init");
        }

        private IGDTActionInstance m_Instance;

        public IGDTActionInstance instance
        {
            get
            {
                // Created once on first access and reused afterwards.
                if (m_Instance == null)
                {
                    m_Instance = new GDTActionInstance_Android();
                }
                return m_Instance;
            }
        }

        public void Init()
        {
        }

        public void LogAction(string action)
        {
            instance.LogAction(action);
        }

        public void LogAction(string action, Dictionary<string, string> json)
        {
            instance.LogAction(action, json);
        }
    }
}
