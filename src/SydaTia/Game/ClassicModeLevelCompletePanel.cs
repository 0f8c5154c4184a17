/*
 * Shows the score reached and an interstitial when opened. Its next-level button advances the
 * level through ClassicModeMgr, broadcasts OnClassicModeNextLevel so the game HUD resets, closes
 * the panel and then checks for a bonus.
 */
using Ixberex;
using UnityEngine;
using UnityEngine.UI;

namespace SydaTia.Game
{
    public class ClassicModeLevelCompletePanel : AdMixViewPanel
    {
        [SerializeField] Button m_NextLevelBtn;
        [SerializeField] Text m_ScoreText;

        protected override void OnUIInit()
        {
            base.OnUIInit();

            m_NextLevelBtn.onClick.AddListener(() =>
            {
                AudioMgr.S.PlaySound("default_Btn");
                // The manager advances before the event is sent, so listeners refresh after the
                // level change.
                ClassicModeMgr.S.StartNextLevel();
                EventSystem.S.Send(EventID.OnClassicModeNextLevel);
                HideSelfWithAnim();
                AdsManager.HideInterstitialAd();

                OnNextLevelBtn();
               
            });
        }

        /// <summary>
        /// A positive bonus value is passed to ModeLevelCompletePanel, which opens on top.
        /// </summary>
        void OnNextLevelBtn()
        {
            float value = BonusMgr.S.GetBonusValueNoCD();

            //发放奖励
            if (value > 0)
            {
                UIMgr.S.OpenPanel(UIID.ModeLevelCompletePanel, value);
            }
            else if (GameplayMgr.S.ClearInterReady)
            {
                Debug.Log("TSingleton<AdHelper>.S.ShowInterAD('ClassicModeGrid', 'Inter0');");
            }
        }

        protected override void OnPanelOpen(params object[] args)
        {
            base.OnPanelOpen(args);
            AudioMgr.S.PlaySound("level_complete");
            m_ScoreText.text = GameDataMgr.S.GetClassicModeData().score.ToString();
            AdHelper.S.ShowInterAD("ClassicModeLevelCompletePanel", "Inter0");
        }

        protected override void OnClose()
        {
            base.OnClose();
            UnRegisterAllEvent();
        }

        protected override void OnPanelHideComplete()
        {
            base.OnPanelHideComplete();
        }
    }
}
