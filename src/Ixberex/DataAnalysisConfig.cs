/*
 * Serializable settings that group one configuration object per analytics or traffic service under
 * a shared enable flag. Four subclasses override adapterClassName with a namespace-qualified class
 * name string, and TrafficConfig keeps the inherited value.
 */
using System;
using UnityEngine;
using Ixberex;
using Ixberex.API;

namespace Ixberex
{
    [Serializable]
    public class DataAnalysisConfig
    {
        /// <summary>
        /// Starts as true unless serialized data supplies another value.
        /// </summary>
        public bool isEnable = true;

        public AppsflyerConfig appsflyerConfig;
        public UmengConfig umengConfig;
        public GASdkConfig gasdkConfig;
        public TalkingDataConfig tdConfig;
		public TrafficConfig trafficConfig;
    }

    [Serializable]
    public class AppsflyerConfig : SDKAdapterConfig
    {
        public string appKey;

        /// <summary>
        /// The returned text is namespace plus type name, so it must match that class exactly.
        /// </summary>
        override public string adapterClassName { get { return "Ixberex.AppsflyerDataAdapter"; } }
    }

    [Serializable]
    public class UmengConfig : SDKAdapterConfig
    {
        public string iosAppKey;
        public string androidAppKey;
        public string appChannelId;

        override public string adapterClassName { get { return "Ixberex.UmengAdapter"; } }
    }

    [Serializable]
    public class GASdkConfig : SDKAdapterConfig
    {
        override public string adapterClassName { get { return "Ixberex.GASdkAdapter"; } }
    }

    [Serializable]
    public class TalkingDataConfig : SDKAdapterConfig
    {
        public string appId;

        override public string adapterClassName { get { return "Ixberex.TalkingDataAdapter"; } }
    }

	[Serializable]
	public class TrafficConfig : SDKAdapterConfig
	{
		public string secure_key;
		/// <summary>
		/// These IDs are 64-bit integers, unlike the string keys elsewhere, with one app ID per
		/// platform.
		/// </summary>
		public long user_id;
		public long appid_Android;
		public long appid_IOS;
	}
}
