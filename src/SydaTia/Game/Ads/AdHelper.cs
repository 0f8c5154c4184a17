using System;
using Ixberex;

namespace SydaTia.Game
{
    /// <summary>
    /// Shows ads for the game's screens through AdsManager.
    /// </summary>
    public class AdHelper : TSingleton<AdHelper>
    {
        /// <summary>
        /// onRewarded runs once the ad reports its reward; onFailed (may be null) when the ad
        /// closes without a reward or cannot be shown.
        /// </summary>
        public void ShowRewardAD(Action onRewarded, string tag, Action onFailed, string placement)
        {
            Log.i("AdHelper ShowRewardAD " + tag + " " + placement);
            AdsManager.ShowRewardAd(onRewarded, onFailed);
        }

        public void ShowInterAD(string tag, string placement)
        {
            Log.i("AdHelper ShowInterAD " + tag + " " + placement);
            AdsManager.ShowInterstitialAd();
        }
    }
}
