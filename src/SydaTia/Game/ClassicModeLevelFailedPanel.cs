/*
 * Shows the score reached when the level fails and logs a fail analytics event. The restart button
 * calls ClassicModeMgr.Resume and hides the panel.
 */
using Ixberex;
using UnityEngine;
using UnityEngine.UI;

namespace SydaTia.Game
{
    public class ClassicModeLevelFailedPanel : AdMixViewPanel
    {
        [SerializeField] Button m_RestartBtn;
        [SerializeField] Text m_ScoreText;

        [SerializeField] Text m_ScoreValueText;
        [SerializeField] Text m_RestartBtnText;

        protected override void OnUIInit()
        {
            base.OnUIInit();

            m_RestartBtn.onClick.AddListener(() =>
            {
                AudioMgr.S.PlaySound("default_Btn");
                ClassicModeMgr.S.Resume();
                HideSelfWithAnim();
            });
        }

        protected override void OnPanelOpen(params object[] args)
        {
            base.OnPanelOpen(args);

            // Reads the stored classic-mode score at open time.
            m_ScoreValueText.text = GameDataMgr.S.GetClassicModeData().score.ToString();

            DataAnalysisMgr.S.CustomEvent("Fail", "PopStar");
        }

        protected override void OnClose()
        {
            base.OnClose();
        }

        protected override void OnPanelHideComplete()
        {
            base.OnPanelHideComplete();
        }
    }
}
