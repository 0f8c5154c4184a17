/*
 * Reports actions by calling a static LogAction method on a Java class through Unity's Android
 * bridge, caching the class handle after first lookup. The dictionary overload copies entries into
 * a JSONObject before the call.
 */
using UnityEngine;
using System.Collections.Generic;
using Ixberex.API;

namespace Ixberex
{
    public class GDTActionInstance_Android : IGDTActionInstance
    {
        static string GDTACTIONCLASSNAME = "com.garveren.gdt.act.GarverenGDTAction";

        private AndroidJavaClass m_jc;

        AndroidJavaClass GDTActionInstance
        {
            get
            {
                if (m_jc == null)
                {
                    m_jc = new AndroidJavaClass(GDTACTIONCLASSNAME);
                }
                return m_jc;
            }
        }

        public void LogAction(string action)
        {
            GDTActionInstance.CallStatic("LogAction", action);
        }

        public void LogAction(string action, Dictionary<string, string> json)
        {
            JSONObject activationJson = new JSONObject();
            // A null dictionary throws here, while an empty one sends an empty object.
            foreach (string key in json.Keys)
            {
                activationJson.Add(key, json[key]);
            }
            GDTActionInstance.CallStatic("LogAction", action, activationJson);
        }

    }
}
