/*
 * Pauses either game mode, chosen by the serialized m_GamePlayMode. Restart, resume and home each
 * play a click and hide the panel; restart first resets the matching mode, and home then leaves
 * for the home screen. The two sound buttons act as one toggle, with exactly one shown to match
 * AudioMgr.isSoundEnable. An interstitial ad is shown when the panel opens and hidden once its
 * hide animation completes.
 */
using Ixberex;
using UnityEngine;
using UnityEngine.UI;

namespace SydaTia.Game
{
    public class PausePanel : AdMixViewPanel
    {
        /// <summary>
        /// Must be set in the inspector to ClassicMode or CubeMode for the restart button to reset
        /// anything.
        /// </summary>
        [SerializeField]private GamePlayMode m_GamePlayMode;
        [SerializeField]private Button m_RestartBtn;
        [SerializeField]private Button m_ResumeBtn;
        [SerializeField]private Button m_HomeBtn;
        [SerializeField]private Button m_SoundOnBtn;
        [SerializeField]private Button m_SoundOffBtn;
        
        
        protected override void OnUIInit()
        {
            base.OnUIInit();
            
            // Shows only the button that matches the current sound setting.
            m_SoundOnBtn.gameObject.SetActive(TMonoSingleton<AudioMgr>.S.isSoundEnable);
            m_SoundOffBtn.gameObject.SetActive(!TMonoSingleton<AudioMgr>.S.isSoundEnable);
            
            m_RestartBtn.onClick.AddListener(() =>
            {
                TMonoSingleton<AudioMgr>.S.PlaySoundShoot("default_Btn");
                if (m_GamePlayMode == GamePlayMode.ClassicMode)
                {
                    TMonoSingleton<ClassicModeMgr>.S.Restart();
                }
                else if (m_GamePlayMode == GamePlayMode.CubeMode)
                {
                    // Cube mode discards its saved last-play data before restarting progress. A
                    // mode other than the two listed only hides the panel.
                    TSingleton<GameDataMgr>.S.GetCubeModeData().ClearLastPlayData();
                    TMonoSingleton<CubeGameProgressMgr>.S.ReStartPlay();
                }
                HideSelfWithAnim();
            });
            
            m_SoundOnBtn.onClick.AddListener(() =>
            {
                TMonoSingleton<AudioMgr>.S.PlaySoundShoot("default_Btn");
                // Sound and music are switched together; the click above plays before sound is
                // turned off.
                TMonoSingleton<AudioMgr>.S.isSoundEnable= false;
                TMonoSingleton<AudioMgr>.S.isMusicEnable = false;
                m_SoundOnBtn.gameObject.SetActive(TMonoSingleton<AudioMgr>.S.isSoundEnable);
                m_SoundOffBtn.gameObject.SetActive(!TMonoSingleton<AudioMgr>.S.isSoundEnable);
            });
            m_SoundOffBtn.onClick.AddListener(() =>
            {
                TMonoSingleton<AudioMgr>.S.PlaySoundShoot("default_Btn");
                TMonoSingleton<AudioMgr>.S.isSoundEnable= true;
                TMonoSingleton<AudioMgr>.S.isMusicEnable = true;
                m_SoundOnBtn.gameObject.SetActive(TMonoSingleton<AudioMgr>.S.isSoundEnable);
                m_SoundOffBtn.gameObject.SetActive(!TMonoSingleton<AudioMgr>.S.isSoundEnable);
            });
            
            m_ResumeBtn.onClick.AddListener(() =>
            {
                TMonoSingleton<AudioMgr>.S.PlaySoundShoot("default_Btn");
                HideSelfWithAnim();
            });
            
            m_HomeBtn.onClick.AddListener(() =>
            {
                TMonoSingleton<AudioMgr>.S.PlaySoundShoot("default_Btn");
                HideSelfWithAnim();
                // The hide animation starts before the move to the home screen.
                TSingleton<GameWorldMgr>.S.OnEnterHome();

            });
        }
        
        protected override void OnPanelOpen(params object[] args)
        {
            base.OnPanelOpen(args);
            AdsManager.ShowInterstitialAd();
        }

        protected override void OnPanelHideComplete()
        {
            base.OnPanelHideComplete();
            AdsManager.HideInterstitialAd();
        }
        
        protected override void OnClose()
        {
            base.OnClose();
        }
    }
}
