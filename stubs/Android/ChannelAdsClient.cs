// Stands in for Java com.selvirex.toponsdk.channelAd.ChannelAdsClient (channel ads client; listener
// com.selvirex.toponsdk.channelAd.API.IChannelAdsListener). Callbacks fire synchronously inside the calls.
using UnityEngine;

namespace StubsAndroid
{
    [JavaClass("com.selvirex.toponsdk.channelAd.ChannelAdsClient")]
    public class ChannelAdsClientStub
    {
        readonly AndroidJavaProxy m_Listener;
        string m_Reward, m_Interstitial, m_Banner;
        bool m_Loaded;

        public ChannelAdsClientStub(object activity, AndroidJavaProxy listener)
        {
            m_Listener = listener;
        }

        public void CreateChannelAds(string rewardUnitId)
        {
            m_Reward = rewardUnitId;
            m_Interstitial = m_Banner = null;
            m_Loaded = false;
        }

        public void CreateChannelAds(string rewardUnitId, string interstitialUnitId, string bannerUnitId)
        {
            m_Reward = rewardUnitId;
            m_Interstitial = interstitialUnitId;
            m_Banner = bannerUnitId;
            m_Loaded = false;
        }

        public void LoadChannelAds()
        {
            if (m_Reward == null && m_Interstitial == null && m_Banner == null)
            {
                Fire("onAdFailedToLoad", "no ad unit");
                return;
            }
            m_Loaded = true;
            Fire("onAdLoaded");
        }

        public bool IsLoaded()
        {
            return m_Loaded;
        }

        public void ShowChannelAds()
        {
            ShowChannelAds("reward");
        }

        // node: "reward", "interstitial", "banner" or one of the unit ids.
        public void ShowChannelAds(string node)
        {
            string unit = node == "reward" ? m_Reward : node == "interstitial" ? m_Interstitial : node == "banner" ? m_Banner
                : node != null && (node == m_Reward || node == m_Interstitial || node == m_Banner) ? node : null;
            if (unit == null)
            {
                Fire("onAdFailedToLoad", "unknown ad node " + node);
                return;
            }
            if (!m_Loaded)
            {
                Fire("onAdFailedToLoad", "not loaded");
                return;
            }
            if (unit != m_Banner)
            {
                m_Loaded = false;
            }
            Fire("onAdOpening");
            Fire("onAdStarted");
            if (unit == m_Reward)
            {
                Fire("onAdRewarded", unit);
                Fire("onVideoCloseAfterComplete");
            }
            Fire("onAdClosed");
        }

        public void HideChannelAds()
        {
        }

        public void DestroyChannelAds()
        {
            m_Loaded = false;
        }

        public string MediationAdapterClassName()
        {
            return "StubMediationAdapter";
        }

        void Fire(string callback, params object[] args)
        {
            m_Listener.Invoke(callback, args);
        }
    }
}
