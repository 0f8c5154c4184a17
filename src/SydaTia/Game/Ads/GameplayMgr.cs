using Ixberex;

namespace SydaTia.Game
{
    public class GameplayMgr : TMonoSingleton<GameplayMgr>
    {
        /// <summary>
        /// Whether an interstitial is loaded and can be shown after a clear.
        /// </summary>
        public bool ClearInterReady
        {
            get { return AdsManager.isInterstitialAd(); }
        }
    }
}
