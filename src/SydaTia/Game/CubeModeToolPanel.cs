/*
 * Sells one cube-mode tool for watching a rewarded ad. The open argument picks the tool: 0 is the
 * hammer, and any other value is the change tool; the choice sets the icon and description. The ad
 * button logs which tool was offered, and once the reward callback fires, DelayRun grants one
 * hammer or three changes and hides the panel. On show it marks the tools panel as seen in the
 * progress manager, and on hide it asks that manager to refresh the game state and hides any
 * interstitial.
 */
using Ixberex;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace SydaTia.Game
{
    public class CubeModeToolPanel : AdMixViewPanel
    {
        [SerializeField] private Button m_CloseBtn;
        [SerializeField] private Image m_ToolIcon;
        [SerializeField] private Text m_DescribeText;
        [SerializeField] private Button m_AdBtn;
        [SerializeField] private Sprite m_HammerSprite;
        [SerializeField] private Sprite m_ChangeSprite;

        // 0:锤子 1:切换方块
        private int m_ToolType;

        protected override void OnUIInit()
        {
            base.OnUIInit();
            m_CloseBtn.onClick.AddListener(() =>
            {
                TMonoSingleton<AudioMgr>.S.PlaySoundShoot("default_Btn");
                HideSelfWithAnim();
            });
            m_AdBtn.onClick.AddListener(() =>
            {
                TMonoSingleton<AudioMgr>.S.PlaySoundShoot("default_Btn");
                if (m_ToolType == 0)
                {
                    TMonoSingleton<DataAnalysisMgr>.S.CustomEvent("UseItem", "PutEliminateCube");
                }
                else
                {
                    TMonoSingleton<DataAnalysisMgr>.S.CustomEvent("UseItem", "PutRefresh");
                }
                TSingleton<AdHelper>.S.ShowRewardAD(() =>
                {
                    StartCoroutine(DelayRun());
                }, "Reward", null, "Reward0");
            });
        }

        protected override void OnPanelOpen(params object[] args)
        {
            base.OnPanelOpen(args);
            // With no arguments the previous m_ToolType is kept. The hammer branch returns early,
            // so the interstitial below is shown only for the change tool or when no argument is
            // passed.
            if (args.Length > 0)
            {
                // The argument must be a boxed int; any other type throws here.
                m_ToolType = (int)args[0];
                if (m_ToolType == 0)
                {
                    m_ToolIcon.sprite = m_HammerSprite;
                    m_ToolIcon.SetNativeSize();
                    m_DescribeText.text = "锤子拖到目标位置,可敲碎3*3的方块";
                    return;
                }
                else
                {
                    m_ToolIcon.sprite = m_ChangeSprite;
                    m_ToolIcon.SetNativeSize();
                    m_DescribeText.text = "快速获得三次“换一换”";
                }
            }
            AdsManager.ShowInterstitialAd();
        }

        protected override void OnPanelShowComplete()
        {
            base.OnPanelShowComplete();
            TMonoSingleton<CubeGameProgressMgr>.S.ShowedToolsPanel = true;
        }

        protected override void OnPanelHideComplete()
        {
            base.OnPanelHideComplete();
            TMonoSingleton<CubeGameProgressMgr>.S.RefreshGameState();
            AdsManager.HideInterstitialAd();
        }
        /// <summary>
        /// Runs from the reward callback, and the zero wait moves the grant to a later frame. The
        /// hide that follows triggers the game-state refresh in OnPanelHideComplete.
        /// </summary>
        public IEnumerator DelayRun()
        {
            yield return new WaitForSeconds(0);
            if (m_ToolType == 0)
            {
                //锤子
                TSingleton<GameDataMgr>.S.GetCubeModeData().OnHammerCountRefresh(1);
            }
            else
            {
                TSingleton<GameDataMgr>.S.GetCubeModeData().OnChangeCountRefresh(3);
            }
            HideSelfWithAnim();
        }
    }

}
