using UnityEngine;

namespace Ixberex
{
    public class BuglyMgr : TSingleton<BuglyMgr>
    {
        public void Init()
        {
            if (!SDKConfig.S.buglyConfig.isEnable)
            {
                return;
            }

            BuglyAgent.ConfigDebugMode(SDKConfig.S.buglyConfig.isDebugMode);

            BuglyAgent.InitWithAppId(GetBuglyID(SDKConfig.S.buglyConfig));

            Log.i("Init[" + GetType().Name + "]");
        }

        string GetBuglyID(BuglyConfig config)
        {
#if UNITY_IOS
            return config.buglyID_iOS;
#endif

            return config.buglyID_Android;
        }
    }
}
