using System;
using Ixberex;
using NORNERO.ChannelAds.Common;
using NORNERO.ChannelSDK.Common;

/// <summary>
/// The channel clients: the store client (tips) and one ads client made with the reward,
/// interstitial and banner unit ids of SDKConfig. An ad is shown by its unit id; after an ad
/// closes the next one is loaded.
/// </summary>
public static class AdsManager
{
    public static ChannelClient channelClient;

    /// <summary>
    /// The withdraw screen's chosen item: its cash and index; isReceive once one is taken.
    /// </summary>
    public static float RedPackNum;
    public static int RedPackItemID = -1;
    public static bool isReceive;

    private static ChannelAdsClient m_AdsClient;
    private static bool m_IsShowingReward;
    private static Action m_OnRewarded;
    private static Action m_OnFailed;

    /// <summary>
    /// Creates both clients and loads ads; called once at start (GameInit).
    /// </summary>
    public static void Init()
    {
        if (channelClient == null)
        {
            channelClient = new ChannelClient();
            channelClient.InitStoreClient();
        }
        if (m_AdsClient == null)
        {
            m_AdsClient = new ChannelAdsClient();
            m_AdsClient.OnAdLoaded += (sender, e) => Log.i("AdsManager ad loaded");
            m_AdsClient.OnAdRewarded += OnAdRewarded;
            m_AdsClient.OnAdClosed += OnAdClosed;
            m_AdsClient.OnAdFailedToLoad += OnAdFailed;
            m_AdsClient.OnNetError += OnAdFailed;
            var config = SDKConfig.S;
            m_AdsClient.CreateChannelAds(new object[] { config.rewardAdUnitId, config.interstitialAdUnitId, config.bannerAdUnitId });
        }
        m_AdsClient.LoadChannelAds();
    }

    public static bool isRewardAd()
    {
        return m_AdsClient != null && m_AdsClient.IsLoaded();
    }

    public static bool isInterstitialAd()
    {
        return m_AdsClient != null && m_AdsClient.IsLoaded();
    }

    /// <summary>
    /// onRewarded runs after the client reports the reward; onFailed when the ad closes without
    /// one or cannot be shown.
    /// </summary>
    public static void ShowRewardAd(Action onRewarded = null, Action onFailed = null)
    {
        if (!isRewardAd())
        {
            Log.i("AdsManager reward ad not ready");
            if (m_AdsClient != null)
            {
                m_AdsClient.LoadChannelAds();
            }
            if (onFailed != null)
            {
                onFailed();
            }
            return;
        }
        m_IsShowingReward = true;
        m_OnRewarded = onRewarded;
        m_OnFailed = onFailed;
        m_AdsClient.ShowChannelAds(SDKConfig.S.rewardAdUnitId);
    }

    public static void ShowInterstitialAd()
    {
        if (!isInterstitialAd())
        {
            if (m_AdsClient != null)
            {
                m_AdsClient.LoadChannelAds();
            }
            return;
        }
        m_AdsClient.ShowChannelAds(SDKConfig.S.interstitialAdUnitId);
    }

    public static void HideInterstitialAd()
    {
        if (m_AdsClient != null)
        {
            m_AdsClient.HideChannelAds();
        }
    }

    public static void OnBannerAd(bool show)
    {
        if (m_AdsClient == null)
        {
            return;
        }
        if (!show)
        {
            m_AdsClient.HideChannelAds();
        }
        else if (m_AdsClient.IsLoaded())
        {
            m_AdsClient.ShowChannelAds(SDKConfig.S.bannerAdUnitId);
        }
    }

    public static void ShowTips(string text)
    {
        Log.i("AdsManager tips: " + text);
        if (channelClient != null)
        {
            channelClient.Call("ShowTips", text);
        }
    }

    private static void OnAdRewarded(object sender, AdFailedToLoadEventArgs e)
    {
        if (!m_IsShowingReward)
        {
            return;
        }
        var onRewarded = m_OnRewarded;
        EndReward();
        if (onRewarded != null)
        {
            onRewarded();
        }
    }

    private static void OnAdClosed(object sender, EventArgs e)
    {
        FailReward("closed without reward");
        m_AdsClient.LoadChannelAds();
    }

    private static void OnAdFailed(object sender, AdFailedToLoadEventArgs e)
    {
        Log.i("AdsManager ad failed: " + e.Message);
        FailReward(e.Message);
    }

    private static void FailReward(string reason)
    {
        if (!m_IsShowingReward)
        {
            return;
        }
        Log.i("AdsManager reward ad: " + reason);
        var onFailed = m_OnFailed;
        EndReward();
        if (onFailed != null)
        {
            onFailed();
        }
    }

    private static void EndReward()
    {
        m_IsShowingReward = false;
        m_OnRewarded = null;
        m_OnFailed = null;
    }
}
