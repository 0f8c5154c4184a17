/*
 * Shows a red-pack offer: the open button plays a rewarded ad and, on success, submits the amount
 * given at open to the credit server as a mission, while the close button may show an ad of its
 * own. The amount arrives as args[0] in OnPanelOpen and stays in m_Bonus until SubmitBonusMission
 * reads it. Ad callbacks run through the DelayRun coroutines, and every exit calls
 * HideSelfWithAnim, whose completion closes the panel.
 */
using System.Collections;
using System.Collections.Generic;
using Ixberex;
using UnityEngine;
using UnityEngine.UI;


namespace SydaTia.Game
{
    public class GetRedPackPanel : AbstractAnimPanel
    {
        [SerializeField]
        private Text m_TitleText;
        [SerializeField]
        private Text m_OpenBtnText;
        [SerializeField]
        private Button m_OpenBtn;
        [SerializeField]
        private Button m_CloseBtn;
        private float m_Bonus;
        
        /// <summary>
        /// Marks that the open button started an ad, so a later close skips the random extra ad.
        /// </summary>
        private bool m_ClickShowAD;

        protected override void OnUIInit()
        {
            base.OnUIInit();
            m_CloseBtn.onClick.AddListener(() =>
            {
                OnCloseBtn();
                HideSelfWithAnim();
            });
            m_OpenBtn.onClick.AddListener(() =>
            {
                // Once the stored RedPack value reaches 8600, no ad is offered: a tip is shown and
                // nothing else runs.
                if (PlayerPrefs.GetFloat("RedPack") >= 8600)
                {
                    AdsManager.channelClient.Call("ShowTips", "暂无广告");
                    return;
                }

                m_ClickShowAD = true;
                // Both ad outcomes are wrapped in coroutines on this panel, so the success and
                // failure paths run from Unity's coroutine loop rather than directly inside the ad
                // callback.
                TSingleton<AdHelper>.S.ShowRewardAD(() => StartCoroutine(DelayRun()), "GetBonusPanel", () => StartCoroutine(DelayRunFailed()), "Reward0");
                TMonoSingleton<AudioMgr>.S.PlaySound("default_Btn");
                TMonoSingleton<DataAnalysisMgr>.S.CustomEvent("OpenRedPack","OpenRedPack");
            });
        }

        private void OnAdSuccess()
        {
            StartCoroutine(SubmitBonusMission());
        }

        private void OnAdFailed()
        {
            HideSelfWithAnim();
        }

        protected override void OnPanelOpen(params object[] args)
        {
            base.OnPanelOpen(args);
            // args[0] must be a boxed float; a boxed int or double throws InvalidCastException
            // here.
            m_Bonus = (float) args[0];
            NORNERO.Channel.Utils.Log("广告红包:"+m_Bonus);
            TMonoSingleton<DataAnalysisMgr>.S.CustomEvent("GetRedPack","GetRedPack");
        }

        protected override void OnPanelHideComplete()
        {
            base.OnPanelHideComplete();
            CloseSelfPanel();
            NORNERO.Channel.Utils.Log("GetRedPackPanel OnPanelHideComplete");
        }

        public IEnumerator SubmitBonusMission()
        {
            yield return new WaitForSeconds(0.1f);
            TSingleton<BonusMgr>.S.SetLastGetBonusTime();
            // The server amount is in hundredths, so 8.80 is sent as 880, rounded to the nearest one.
            int bonus = Mathf.RoundToInt(m_Bonus * 100);
            string missionId = string.Format("day{0}_single",TSingleton<BonusMgr>.S.GetDay());
            NORNERO.Channel.Utils.Log("OnAdSuccess missionId：" + missionId+"  bonus:"+bonus);
            // An exact 8.80f amount replaces the day-based id with first_bonus, so the id logged
            // above is not the one submitted; the bonus value is unchanged.
            if (m_Bonus == 8.80f)
            {
                missionId = "first_bonus";
                
            }
            TSingleton<CreditServerMgr>.S.MissionSubmit(missionId, bonus, 0, 1);
            HideSelfWithAnim();
        }


        public IEnumerator DelayRun()
        {
            yield return new WaitForSeconds(0f);
            OnAdSuccess();
        }

        public IEnumerator DelayRunFailed()
        {
            yield return new WaitForSeconds(0f);
            OnAdFailed();
        }

        private void OnCloseBtn()
        {
            // RedPackSkipAd starts at 3 when unset. The first three closes count it down 3→2→1→0
            // and return early, leaving m_ClickShowAD as it was. From the fourth close on, a 20%
            // roll shows a rewarded ad unless the open button was used.
            if (PlayerPrefs.GetInt("RedPackSkipAd", 3) > 0)
            {
                var num = PlayerPrefs.GetInt("RedPackSkipAd", 3);
                num--;
                PlayerPrefs.SetInt("RedPackSkipAd", num);
                return;
            }
            else
            {
                //有概率播放激励视频
                if (!m_ClickShowAD && Random.Range(0f, 1f) < 0.2f)
                {
                    AdsManager.ShowRewardAd();
                }
            }
            
            m_ClickShowAD = false;
        }
    }
}
