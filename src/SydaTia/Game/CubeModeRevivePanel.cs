/*
 * Offers a revive after a cube-mode run ends. On open it shows the current score, shows an
 * interstitial ad and starts a 9-second countdown. Tapping revive plays a rewarded ad and hides
 * the panel, and the ad's reward callback revives the game through the progress manager. Skipping,
 * by button or by the countdown running out, hides the panel and opens the game-over panel, and
 * hiding stops the countdown.
 */
using Ixberex;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace SydaTia.Game
{
    public class CubeModeRevivePanel : AdMixViewPanel
    {
        [SerializeField] private Text m_ScoreText;
        [SerializeField] private Text m_ScoreValueText;
        [SerializeField] private Text m_CountDownText;
        [SerializeField] private Text m_ReviveText;
        [SerializeField] private Button m_ReviveBtn;
        [SerializeField] private Button m_SkipBtn;
        /// <summary>
        /// Handle of the running countdown, kept so OnPanelHideComplete can stop it after a skip or
        /// revive; null when none is running.
        /// </summary>
        private Coroutine m_CountDownCoroutine;
        protected override void OnUIInit()
        {
            base.OnUIInit();
            m_ReviveBtn.onClick.AddListener(() =>
            {
                TMonoSingleton<AudioMgr>.S.PlaySoundShoot("default_Btn");
                TMonoSingleton<DataAnalysisMgr>.S.CustomEvent("Reborn", "PutMatch");
                TSingleton<AdHelper>.S.ShowRewardAD(() =>
                {
                    StartCoroutine(DelayRun());
                }, "Reward", null, "Reward0");
                HideSelfWithAnim();
            });
            m_SkipBtn.onClick.AddListener(() =>
            {
                OnSkip();
            });
        }

        protected override void OnPanelOpen(params object[] args)
        {
            base.OnPanelOpen(args);
            m_ScoreValueText.text = TMonoSingleton<CubeGameProgressMgr>.S.Score.ToString();
            TSingleton<AdHelper>.S.ShowInterAD("CubeModeRevivePanel", "Inter0");
            m_CountDownCoroutine = StartCoroutine(CountDown());
        }

        protected override void OnPanelHideComplete()
        {
            base.OnPanelHideComplete();
            AdsManager.HideInterstitialAd();
            if (m_CountDownCoroutine != null)
            {
                StopCoroutine(m_CountDownCoroutine);
                m_CountDownCoroutine = null;
            }
        }

        /// <summary>
        /// Shows 9 down to 0, one step per second. On reaching 0 it calls OnSkip once, and the loop
        /// ends after one more wait.
        /// </summary>
        IEnumerator CountDown()
        {
            var countdown = 9;
            while (countdown >= 0)
            {
                m_CountDownText.text = countdown.ToString();
                if(countdown <= 0)
                {
                    OnSkip();
                }
                yield return new WaitForSeconds(1);
                countdown--;
            }
        }

        public IEnumerator DelayRun()
        {
            // WaitForSeconds(0) moves the revive to a later frame instead of running it inside the
            // ad callback.
            yield return new WaitForSeconds(0);
            TMonoSingleton<CubeGameProgressMgr>.S.Revive();
        }
        private void OnSkip()
        {
            TMonoSingleton<AudioMgr>.S.PlaySoundShoot("default_Btn");
            HideSelfWithAnim();
            TMonoSingleton<UIMgr>.S.OpenPanel(UIID.GameOverPanel);
        }

    }
}
