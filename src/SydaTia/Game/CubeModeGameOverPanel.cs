/*
 * Shows the cube-mode game-over screen with restart, home and sound toggle buttons, and logs a
 * "Fail" analytics event on opening. Restart clears the saved last-play data, restarts through the
 * cube progress manager and hides the panel. Home hides the panel and returns to the home screen.
 * The two sound buttons flip sound and music together and swap visibility to match the sound flag.
 */
using Ixberex;
using UnityEngine;
using UnityEngine.UI;

namespace SydaTia.Game
{
    public class CubeModeGameOverPanel : AdMixViewPanel
    {
        [SerializeField]
        private Text m_TitleText;
        [SerializeField]
        private Text m_ScoreText;
        [SerializeField]
        private Button m_RestartBtn;
        [SerializeField]
        private Button m_HomeBtn;

        [SerializeField]
        private Button m_SoundOnBtn;
        [SerializeField]
        private Button m_SoundOffBtn;

        protected override void OnUIInit()
        {
            base.OnUIInit();

            m_RestartBtn.onClick.AddListener(() =>
            {
                TMonoSingleton<AudioMgr>.S.PlaySoundShoot("default_Btn");
                // Clearing the last-play data before ReStartPlay follows the same order as the
                // continue panel's cube-mode restart.
                TSingleton<GameDataMgr>.S.GetCubeModeData().ClearLastPlayData();
                TMonoSingleton<CubeGameProgressMgr>.S.ReStartPlay();
                HideSelfWithAnim();
            });

            m_SoundOnBtn.onClick.AddListener(() =>
            {
                TMonoSingleton<AudioMgr>.S.PlaySoundShoot("default_Btn");
                // Sound and music are switched off together; only the sound flag decides which
                // button is shown afterwards.
                TMonoSingleton<AudioMgr>.S.isSoundEnable = false;
                TMonoSingleton<AudioMgr>.S.isMusicEnable = false;
                m_SoundOnBtn.gameObject.SetActive(TMonoSingleton<AudioMgr>.S.isSoundEnable);
                m_SoundOffBtn.gameObject.SetActive(!TMonoSingleton<AudioMgr>.S.isSoundEnable);
            });

            m_SoundOffBtn.onClick.AddListener(() =>
            {
                TMonoSingleton<AudioMgr>.S.PlaySoundShoot("default_Btn");
                TMonoSingleton<AudioMgr>.S.isSoundEnable = true;
                TMonoSingleton<AudioMgr>.S.isMusicEnable = true;
                m_SoundOnBtn.gameObject.SetActive(TMonoSingleton<AudioMgr>.S.isSoundEnable);
                m_SoundOffBtn.gameObject.SetActive(!TMonoSingleton<AudioMgr>.S.isSoundEnable);
            });

            m_HomeBtn.onClick.AddListener(() =>
            {
                TMonoSingleton<AudioMgr>.S.PlaySoundShoot("default_Btn");

                HideSelfWithAnim();
                TSingleton<GameWorldMgr>.S.OnEnterHome();

            });
        }

        protected override void OnPanelOpen(params object[] args)
        {
            base.OnPanelOpen(args);

            TMonoSingleton<DataAnalysisMgr>.S.CustomEvent("Fail", "PutMatch");
        }

        protected override void OnPanelHideComplete()
        {
            base.OnPanelHideComplete();
        }
    }
}
