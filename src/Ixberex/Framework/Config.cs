/*
 * SDK settings and a Java JSON wrapper. SDKConfig is deserialized from a Resources text asset on
 * first access to S and cached, SDKAdapterConfig is a base whose adapterClassName subclasses
 * override, and JSONObject builds an org.json.JSONObject on the Android side and puts string pairs
 * into it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Ixberex.API
{
    /// <summary>Base of the SDK settings: on/off, debug mode and the adapter class.</summary>
    [Serializable]
    public class SDKAdapterConfig
    {
        public bool isEnable;
        public bool isDebugMode;

        public virtual string adapterClassName
        {
            // Empty in the base, so a config that does not override it names no adapter class.
            get { return string.Empty; }
        }
    }

    /// <summary>Java org.json.JSONObject through the Android bridge.</summary>
    public class JSONObject : AndroidJavaObject
    {
        public JSONObject() : base("org.json.JSONObject")
        {
        }

        public void Add(string key, string value)
        {
            // put on org.json.JSONObject replaces any value already held under key.
            Call("put", key, value);
        }
    }
}

namespace Ixberex
{
    /// <summary>The SDK settings, read once from Resources "Config/SDKConfig".</summary>
    [Serializable]
    public class SDKConfig
    {
        private const string PATH = "Config/SDKConfig";
        private static SDKConfig s_Instance;

        public BuglyConfig buglyConfig;
        public DataAnalysisConfig dataAnalysisConfig;
        public string rewardAdUnitId;
        public string interstitialAdUnitId;
        public string bannerAdUnitId;

        public static SDKConfig S
        {
            get
            {
                if (s_Instance == null)
                {
                    // A missing asset makes .text throw; s_Instance then stays null and the next
                    // access tries again.
                    s_Instance = JsonUtility.FromJson<SDKConfig>(Resources.Load<TextAsset>(PATH).text);
                }
                return s_Instance;
            }
        }
    }

    public interface IGDTActionInstance
    {
        void LogAction(string action);
        void LogAction(string action, Dictionary<string, string> json);
    }
}
