/*
 * Offers one unit of a classic-mode prop in exchange for a rewarded ad. OnPanelOpen reads the tool
 * type from args[0] to pick the icon and description and shows an interstitial. The ad button logs
 * an analytics event and requests the rewarded ad. Its callback runs DelayRun, which grants the
 * prop, sends OnClassicModeRefreshPropCount so the game panel refreshes its counts, and closes the
 * panel.
 */
using System.Collections;
using System.Collections.Generic;
using Ixberex;
using UnityEngine;
using UnityEngine.UI;

namespace SydaTia.Game
{
    public class ClassicModeGetPropPanel : AdMixViewPanel
    {
        [SerializeField] Button m_CloseBtn;
        [SerializeField] Image m_ToolIcon;
        [SerializeField] Text m_DescribeText;
        [SerializeField] Button m_AdBtn;
        
        [SerializeField] Sprite m_RefreshPropSprite;
        [SerializeField] Sprite m_ClickClearSprite;
        [SerializeField] Sprite m_ClickChangeSprite;
        
        /// <summary>
        /// Keeps its value between openings. An open with no args leaves the previous tool type and
        /// shows no interstitial.
        /// </summary>
        private int m_ToolType;

        protected override void OnUIInit()
        {
            base.OnUIInit();

            m_CloseBtn.onClick.AddListener(() =>
            {
                AudioMgr.S.PlaySoundShoot("default_Btn");
                // Hides the interstitial that OnPanelOpen shows.
                AdsManager.HideInterstitialAd();
                HideSelfWithAnim();
            });

            m_AdBtn.onClick.AddListener(() =>
            {
                AudioMgr.S.PlaySoundShoot("default_Btn");

                // Any tool type other than 0 or 1 is treated as the colour-change prop, both here
                // and in DelayRun.
                if (m_ToolType == 0)
                {
                    DataAnalysisMgr.S.CustomEvent("UseItem", "StarRefresh");
                }
                else if (m_ToolType == 1)
                {
                    DataAnalysisMgr.S.CustomEvent("UseItem", "StarBomb");
                }
                else
                {
                    DataAnalysisMgr.S.CustomEvent("UseItem", "StarRecolor");
                }

                AdHelper.S.ShowRewardAD(() =>
                {
                    StartCoroutine(DelayRun());
                }, "Reward", null, "Reward0");
            });
        }

        protected override void OnPanelOpen(params object[] args)
        {
            base.OnPanelOpen(args);
            if (args.Length != 0)
            {
                AdsManager.ShowInterstitialAd();
                m_ToolType = (int)args[0];
                //0 刷新道具,1 点击清除道具,2 点击换色道具
                if (m_ToolType == 0)
                {
                    m_ToolIcon.sprite = m_RefreshPropSprite;
                    m_ToolIcon.SetNativeSize();

                    m_DescribeText.text = "使用后，可以刷新所有方块的颜色";
                }
                else if (m_ToolType == 1)
                {
                    m_ToolIcon.sprite = m_ClickClearSprite;
                    m_ToolIcon.SetNativeSize();

                    m_DescribeText.text = " 点击任意方块可以立即消除它";
                }
                else
                {
                    m_ToolIcon.sprite = m_ClickChangeSprite;
                    m_ToolIcon.SetNativeSize();

                    m_DescribeText.text = "点击任意方块，可以将它换成指定的颜色";
                }
            }
        }

        /// <summary>
        /// The zero-second wait moves the grant out of the ad callback and onto this panel's
        /// coroutine. The count is then increased by one and listeners are notified.
        /// </summary>
        public IEnumerator DelayRun()
        {
            yield return new WaitForSeconds(0f);

            if (m_ToolType == 0)
            {
                GameDataMgr.S.GetClassicModeData().AddRefreshPropCount(1);
            }
            else if (m_ToolType == 1)
            {
                GameDataMgr.S.GetClassicModeData().AddClickClearPropCount(1);
            }
            else
            {
                GameDataMgr.S.GetClassicModeData().AddClickToChangePropCount(1);
            }

            EventSystem.S.Send(EventID.OnClassicModeRefreshPropCount);

            HideSelfWithAnim();
        }
    }
}
