/*
 * Serializable settings holding one Bugly app ID per mobile platform.
 */
using System;
using UnityEngine;
using Ixberex;
using Ixberex.API;

namespace Ixberex
{
    [Serializable]
    public class BuglyConfig : SDKAdapterConfig
    {
        public string buglyID_Android;
        public string buglyID_iOS;
    }
}
