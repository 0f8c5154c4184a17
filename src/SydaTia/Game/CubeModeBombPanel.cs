/*
 * Confirms a bomb use in cube mode, gated behind a rewarded ad. The target index arrives when the
 * panel opens. An interstitial ad shows while the panel is open and is hidden after the panel's
 * hide animation. The ad button hides the panel, logs an analytics event and, once the reward
 * callback fires, starts DelayRun, which applies the bomb at the stored index.
 */
using System.Collections;
using System.Collections.Generic;
using Ixberex;
using UnityEngine;
using UnityEngine.UI;

namespace SydaTia.Game
{
    public class CubeModeBombPanel : AdMixViewPanel
    {
        [SerializeField]
        private Button m_CloseBtn;
        [SerializeField]
        private Button m_AdBtn;

        private int m_BombIndex;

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
                HideSelfWithAnim();
                TMonoSingleton<DataAnalysisMgr>.S.CustomEvent("UseItem", "PutBomb");


                TSingleton<AdHelper>.S.ShowRewardAD(() => 
                { 
                    NORNERO.Channel.Utils.Log("CubeModeBombPanel DelayRun0");
                    StartCoroutine(DelayRun()); 
                },"Reward",null,"Reward0");

            });
        }

        protected override void OnPanelOpen(params object[] args)
        {
            base.OnPanelOpen(args);

            // With no arguments, the index from the previous opening is kept.
            if(args.Length != 0)
            {
                m_BombIndex = (int)args[0];
            }
            AdsManager.ShowInterstitialAd();
            NORNERO.Channel.Utils.Log("CubeModeBombPanel  Panel");
        }

        protected override void OnPanelHideComplete()
        {
            base.OnPanelHideComplete();

            AdsManager.HideInterstitialAd();
            NORNERO.Channel.Utils.Log("CubeModeBombPanel  OnPanelHideComplete");
        }


        public IEnumerator DelayRun()
        {
            // A zero-second wait still moves the bomb call out of the ad callback and into a later
            // coroutine step, after at least one frame.
            yield return new WaitForSeconds(0f);
            TMonoSingleton<CubeGameProgressMgr>.S.OnUsingBombAtCube(m_BombIndex);
            NORNERO.Channel.Utils.Log("CubeModeBombPanel DelayRun");
        }
    }
}
