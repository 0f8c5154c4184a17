/*
 * Shows a cash bonus award. On open it blocks input behind a mask panel, disables the close
 * button, starts a timer that counts down on that button, credits the bonus to the player's daily
 * total and shows an interstitial. When the countdown reaches zero the button shows X and becomes
 * clickable, and clicking it hides the panel and the interstitial. Closing cancels any timer that
 * is still pending.
 */
using SydaTia.Game;
using Ixberex;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SocialPlatforms;

namespace SydaTia.Game
{
    public class GetBonusPanel : AdMixViewPanel
    {
        [SerializeField] private Text m_TxtTitle;
        [SerializeField] private Text m_TxtBonusValue;
        [SerializeField] private Button m_BtnClose;
        [SerializeField] private Text m_TxtBtnClose;
        [SerializeField] private Text m_TxtBtnClaim;
        [SerializeField] private Text m_TxtWatchAD;

        /// <summary>
        /// Timer id, or -1 when no timer is pending; the checks treat any value above 0 as a live
        /// timer.
        /// </summary>
        private int m_CloseTimer = -1;
        private int m_CloseDuration = 3;
        private float m_Bonus;

        protected override void OnUIInit()
        {
            base.OnUIInit();

            m_BtnClose.onClick.AddListener(OnClickCloseBtn);
        }

        protected override void OnPanelOpen(params object[] args)
        {
            base.OnPanelOpen(args);
            OpenDependPanel<EngineUI>(EngineUI.MaskPanel);
            m_BtnClose.interactable = false;

            if (!m_BtnClose.interactable)
            {
                if (m_CloseTimer > 0)
                {
                    TMonoSingleton<Timer>.S.Cancel(m_CloseTimer);
                    m_CloseTimer = -1;
                }

                m_CloseTimer = TMonoSingleton<Timer>.S.Post2Really(OnCloseTick, 1, m_CloseDuration);
                m_TxtBtnClose.text = m_CloseDuration.ToString();
            }

            // args[0] is an amount in hundredths, so 250 becomes 2.5. Zero or negative amounts are
            // raised to 0.01 before they are shown and credited.
            m_Bonus = (int)args[0] / 100f;
            if (m_Bonus <= 0)
            {
                m_Bonus = 0.01f;
            }
            m_TxtBonusValue.text = m_Bonus.ToString() + "元";
            m_TxtWatchAD.text = string.Format("恭喜获得{0}元红包！", m_Bonus);

            TSingleton<GameDataMgr>.S.GetPlayerInfoData().AddDailyBonusValue(m_Bonus);

            //广告
            AdsManager.ShowInterstitialAd();
        }

        protected override void OnClose()
        {
            //强制关掉的情况 清掉timer；
            base.OnClose();
            if (m_CloseTimer > 0)
            {
                TMonoSingleton<Timer>.S.Cancel(m_CloseTimer);
                m_CloseTimer = -1;
            }
        }

        protected override void OnPanelHideComplete()
        {
            base.OnPanelHideComplete();
        }

        private void OnClickCloseBtn()
        {
            TMonoSingleton<AudioMgr>.S.PlaySound("default_Btn");
            HideSelfWithAnim();
            AdsManager.HideInterstitialAd();
        }

        private void OnCloseTick(int count)
        {
            // count is the tick number from the timer. With a duration of 3, tick 1 shows 2 and
            // tick 2 shows 1, while tick 3 reaches 0 and unlocks the button.
            int leftCount = Mathf.Max(0, m_CloseDuration - count);
            if(leftCount <= 0)
            {
                m_TxtBtnClose.text = "X";
                m_BtnClose.interactable = true;
                TMonoSingleton<Timer>.S.Cancel(m_CloseTimer);
                m_CloseTimer = -1;
                return;
            }
            m_TxtBtnClose.text = leftCount.ToString();
        }

    }
}
