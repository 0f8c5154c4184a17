/*
 * Offers the choice to restart, resume or go home after a previous game, showing the last score
 * for the current mode, classic or cube. The button handlers are wired once in OnUIInit and read
 * the current mode at click time, so one panel serves both modes. Every button except the sound
 * toggles starts the hide animation, and the panel closes itself only when that animation
 * finishes. The sound toggles flip sound and music together and swap which of the two buttons is
 * visible.
 */
using UnityEngine;
using Ixberex;
using DG.Tweening;
using UnityEngine.UI;

namespace SydaTia.Game
{
    public class ContinuePanel : AbstractAnimPanel
    {
        [SerializeField]
        private GamePlayMode m_GamePlayMode;

        [SerializeField]
        private Text m_ContinueText;
        [SerializeField]
        private Button m_RestartBtn;
        [SerializeField]
        private Button m_ResumeBtn;
        [SerializeField]
        private Button m_HomeBtn;
        [SerializeField]
        private Button m_SoundOnBtn;
        [SerializeField]
        private Button m_SoundOffBtn;

        protected override void OnUIInit()
        {
            base.OnUIInit();

            // Exactly one of the two sound buttons is visible: the "on" button while sound is
            // enabled, the "off" button otherwise.
            m_SoundOnBtn.gameObject.SetActive(TMonoSingleton<AudioMgr>.S.isSoundEnable);
            m_SoundOffBtn.gameObject.SetActive(!TMonoSingleton<AudioMgr>.S.isSoundEnable);

            // Stays 0 for any mode other than classic or cube; classic mode reads its saved score,
            // cube mode its last score.
            int showScore = 0;
            if (TSingleton<GameWorldMgr>.S.CurrentMode == GamePlayMode.ClassicMode)
            {
                showScore = TSingleton<GameDataMgr>.S.GetClassicModeData().score;
            }
            else if (TSingleton<GameWorldMgr>.S.CurrentMode == GamePlayMode.CubeMode)
            {
                showScore = TSingleton<GameDataMgr>.S.GetCubeModeData().lastScore;
            }

            m_ContinueText.text = string.Format("上次游戏获得了{0}分，是否继续？", showScore);

            // Cube mode clears the saved last-play data before restarting; classic mode only calls
            // its manager's Restart.
            m_RestartBtn.onClick.AddListener(() =>
            {
                TMonoSingleton<AudioMgr>.S.PlaySound("default_Btn");
                if (TSingleton<GameWorldMgr>.S.CurrentMode == GamePlayMode.ClassicMode)
                {
                    TMonoSingleton<ClassicModeMgr>.S.Restart();
                }
                else if (TSingleton<GameWorldMgr>.S.CurrentMode == GamePlayMode.CubeMode)
                {
                    TSingleton<GameDataMgr>.S.GetCubeModeData().ClearLastPlayData();
                    TMonoSingleton<CubeGameProgressMgr>.S.ReStartPlay();
                }

                HideSelfWithAnim();
            });

            m_SoundOnBtn.onClick.AddListener(() =>
            {
                TMonoSingleton<AudioMgr>.S.PlaySound("default_Btn");
                // Turning sound off also turns music off; the visibility refresh below reads the
                // new flag, so the clicked button hides and its counterpart shows.
                TMonoSingleton<AudioMgr>.S.isSoundEnable = false;
                TMonoSingleton<AudioMgr>.S.isMusicEnable = false;
                m_SoundOnBtn.gameObject.SetActive(TMonoSingleton<AudioMgr>.S.isSoundEnable);
                m_SoundOffBtn.gameObject.SetActive(!TMonoSingleton<AudioMgr>.S.isSoundEnable);
            });

            m_SoundOffBtn.onClick.AddListener(() =>
            {
                TMonoSingleton<AudioMgr>.S.PlaySound("default_Btn");
                TMonoSingleton<AudioMgr>.S.isSoundEnable = true;
                TMonoSingleton<AudioMgr>.S.isMusicEnable = true;
                m_SoundOnBtn.gameObject.SetActive(TMonoSingleton<AudioMgr>.S.isSoundEnable);
                m_SoundOffBtn.gameObject.SetActive(!TMonoSingleton<AudioMgr>.S.isSoundEnable);
            });

            // Only cube mode does work here. The saved last score is restored into the progress
            // manager, and OnAddCubeModeScore is sent with no arguments, so the game panel
            // refreshes its text without spawning a floating score. Classic mode just hides the
            // panel.
            m_ResumeBtn.onClick.AddListener(() =>
            {
                TMonoSingleton<AudioMgr>.S.PlaySound("default_Btn");
                if (TSingleton<GameWorldMgr>.S.CurrentMode == GamePlayMode.CubeMode)
                {
                    TMonoSingleton<CubeGameProgressMgr>.S.Score = TSingleton<GameDataMgr>.S.GetCubeModeData().lastScore;
                    TSingleton<EventSystem>.S.Send(EventID.OnAddCubeModeScore);

                    TMonoSingleton<CubeGameProgressMgr>.S.StartPlay();
                }
                HideSelfWithAnim();

            });

            m_HomeBtn.onClick.AddListener(() =>
            {
                TMonoSingleton<AudioMgr>.S.PlaySound("default_Btn");
                // The hide animation starts before entering home; the panel is closed later, in
                // OnPanelHideComplete.
                HideSelfWithAnim();
                TSingleton<GameWorldMgr>.S.OnEnterHome();

            });
        }

        /// <summary>
        /// Every hide path ends here, and the panel closes once the hide animation has completed.
        /// </summary>
        protected override void OnPanelHideComplete()
        {
            base.OnPanelHideComplete();

            CloseSelfPanel();
        }

        protected override void OnPanelOpen(params object[] args)
        {
            base.OnPanelOpen(args);
        }

        protected override void OnClose()
        {
            base.OnClose();
        }
    }
}
