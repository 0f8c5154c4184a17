/*
 * Runs the jackpot draw board. StartDraw takes a random reward id from CreditJackpotMgr and stores
 * the caller's callback. It then moves a cover image around the cells (the test flag skips this)
 * and ends in EndDraw, which applies the reward by type. Piece and token rewards finish at once:
 * they hide the cover, fire the callback once and, for pieces, open the reward popup. Coin rewards
 * only submit a mission and finish later, when OnJackPotActDone reaches AddCoinReward. If
 * OnCreditRequestTimeout arrives first, it finishes the draw instead and adjusts the draw
 * counters. m_Callback being non-null marks a draw that has not yet been finished.
 */
using SydaTia.Game;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace Ixberex
{
    public class CreditDrawGroup : MonoBehaviour
    {
        /// <summary>
        /// Cells in board order; InitItems gives cell i jackpot table row i, so a reward id doubles
        /// as a cell index.
        /// </summary>
        [SerializeField]
        List<CreditDrawItemBase> m_RwdItemList = new List<CreditDrawItemBase>();
        [SerializeField]
        Image m_CoverImg;
        /// <summary>
        /// Id of the current draw's reward, used both as a jackpot table key and as a board index.
        /// </summary>
        int m_RwdId = 0;
        /// <summary>
        /// False only between StartDraw and EndDraw; IsDrawStop reports it so callers can refuse a
        /// new draw mid-animation.
        /// </summary>
        bool m_DrawStop = true;

        /// <summary>
        /// Board size used as the modulus when building the final stop path.
        /// </summary>
        const int REWARD_TOTAL_NUM = 8; //奖励数量

        /// <summary>
        /// Pending completion action; cleared by CallBack, so it runs at most once per draw.
        /// </summary>
        System.Action m_Callback;

        List<Transform> m_ChooseList = new List<Transform>();

        CreditJackpotData m_SaveData;

        AbstractPanel m_ParentPanel;

        bool m_IsTest = false;
        /// <summary>
        /// Registers both event handlers on the parent panel before the cells are initialised; the
        /// test flag is passed down so every cell shows its debug counters.
        /// </summary>
        public void Init(AbstractPanel _parentPanel,bool _istest = false)
        {
            m_IsTest = _istest;
            m_ParentPanel = _parentPanel;
            m_ParentPanel.RegisterEvent(CreditEventID.OnJackPotActDone, AddCoinReward);
            _parentPanel.RegisterEvent(CreditEventID.OnCreditRequestTimeout, OnCreditRequestTimeout);
            InitItems();
        }

        /// <summary>
        /// Acts only while a draw is still pending, so a timeout after the reward was already
        /// applied changes nothing.
        /// </summary>
        void OnCreditRequestTimeout(int key, params object[] param)
        {
            if (m_Callback != null)
            {
                CallBack();
                DataClassHandler<CreditJackpotData>.data.AddDrawnCount(1);
                DataClassHandler<CreditJackpotData>.data.SubCurrentDrawCount();
                m_CoverImg.gameObject.SetActive(false);
                m_Callback = null;
            }
        }

        /// <summary>
        /// The animation takes three full laps at 0.05 s per cell, then a slower pass at 0.1 s per
        /// step up to the target, then a final pause. With 8 cells that is 1.2 s of laps before the
        /// slow pass.
        /// </summary>
        IEnumerator CoverImgMove()
        {
            for (int i = 0; i < m_RwdItemList.Count; i++)
            {
                m_CoverImg.transform.position = m_RwdItemList[i].transform.position;
                yield return new WaitForSeconds(0.05f);
            }
            for (int i = 0; i < m_RwdItemList.Count; i++)
            {
                m_CoverImg.transform.position = m_RwdItemList[i].transform.position;
                yield return new WaitForSeconds(0.05f);
            }
            for (int i = 0; i < m_RwdItemList.Count; i++)
            {
                m_CoverImg.transform.position = m_RwdItemList[i].transform.position;
                yield return new WaitForSeconds(0.05f);
            }
            // The loop indexes m_RwdItemList directly; this matches m_ChooseList because
            // ResetChooseList fills it from the same list in the same order.
            for (int i = 0; i < m_ChooseList.Count; i++)
            {
                m_CoverImg.transform.position = m_RwdItemList[i].transform.position;
                yield return new WaitForSeconds(0.1f);
            }

            yield return new WaitForSeconds(0.1f);

           
            EndDraw();
        }
        int GetRwdId()
        {
            return TSingleton<CreditJackpotMgr>.S.GetRandomDrawId();
        }
        /// <summary>
        /// Rebuilds the slow-pass path as cells 0 to (id+1)%8-1. For example, id 2 gives cells 0, 1
        /// and 2, so the cover stops on cell 2. Id 7 gives an empty path, leaving the cover on the
        /// last cell of the third lap.
        /// </summary>
        void ResetChooseList()
        {
            m_ChooseList.Clear();
            for (int i = 0; i < (m_RwdId + 1) % REWARD_TOTAL_NUM; i++)
            {
                m_ChooseList.Add(m_RwdItemList[i].transform);
            }

        }
        /// <summary>
        /// Applies the reward for m_RwdId according to its table type. Save data is fetched lazily
        /// on first use and cached.
        /// </summary>
        void CheckAddReward()
        {
            if (m_SaveData == null)
                m_SaveData = DataClassHandler<CreditJackpotData>.data;
            var _data = TDCreditJackpotItemTable.GetData(m_RwdId);

            switch (_data.type.GetStringEnum<PropertyType>())
            {
                // Returns without hiding the cover or firing the callback; AddCoinReward or the
                // timeout handler finishes this draw later.
                case PropertyType.Coin:
                    TSingleton<CreditServerMgr>.S.MissionSubmit(_data.portId, 0, 0, 1);
                    return;
                   
                case PropertyType.CoinBagPiece:
                    m_SaveData.AddCoinBagPiece(_data.amount);
                    m_CoverImg.gameObject.SetActive(false);
                    CallBack();
                    // 打开奖励界面
                    TMonoSingleton<UIMgr>.S.OpenPanel(CreditUI.CreditJackpotPopPanel, m_RwdId);
                    break;
                case PropertyType.IphonePiece:
                case PropertyType.TvPiece:

                    m_SaveData.AddPhoneChips(_data.amount);
                    m_CoverImg.gameObject.SetActive(false);

                    // Bumps the per-item draw record only when one exists for this id; the
                    // null-conditional skips ids without a record.
                    m_SaveData.GetSingleDrawItemData(_data.id)?.AddOneTime();
                    CallBack();
                    // 打开奖励界面

                    TMonoSingleton<UIMgr>.S.OpenPanel(CreditUI.CreditJackpotPopPanel, m_RwdId);
                    break;
                case PropertyType.IphoneSuperPiece:
                case PropertyType.TvSuperPiece:
                    m_SaveData.AddSuperPhoneChips(_data.amount);
                    m_CoverImg.gameObject.SetActive(false);

                    m_SaveData.GetSingleDrawItemData(_data.id)?.AddOneTime();
                    CallBack();
                    // 打开奖励界面

                    TMonoSingleton<UIMgr>.S.OpenPanel(CreditUI.CreditJackpotPopPanel, m_RwdId);
                    break;
                // Token rewards store nothing here and only close the draw. Types not listed leave
                // the cover shown and the callback pending.
                case PropertyType.GameToken:
                    m_CoverImg.gameObject.SetActive(false);
                    CallBack();
                    break;
            }
        }
        /// <summary>
        /// The stop flag is set before the reward is applied, so a callback that starts the next
        /// draw sees the board as stopped.
        /// </summary>
        void EndDraw()
        {
            m_DrawStop = true;
            CheckAddReward();

            if (m_IsTest)
            {
                TSingleton<EventSystem>.S.Send(CreditEventID.CreditRefreshDrawTestDatas,m_RwdId);
            }
            
        }

        /// <summary>
        /// Clears the callback after invoking it, which is what makes every later finish path a
        /// no-op for the same draw.
        /// </summary>
        void CallBack()
        {
            if (m_Callback != null)
            {
                m_Callback();
                m_Callback = null;
            }
        }

        /// <summary>
        /// Expects at least two arguments (a port id and a type) and ignores ports missing from the
        /// achievement config, so unrelated act-done events leave the draw untouched.
        /// </summary>
        void AddCoinReward(int key, params object[] args)
        {
            if (args == null || args.Length <= 1)
                return;
            string portId = args[0].ToString();
            string type = args[1].ToString();

            if (TDCreditJackpotItemTable.GetAchievementConf(portId) == null)
                return;

            m_CoverImg.gameObject.SetActive(false);

            CallBack();

            // 打开奖励界面
            TMonoSingleton<UIMgr>.S.OpenPanel(CreditUI.CreditJackpotPopPanel, m_RwdId,portId,type);

            if (m_IsTest)
            {
                TSingleton<EventSystem>.S.Send(CreditEventID.CreditRefreshDrawTestDatas, m_RwdId);
            }
        }

        // 启动抽取
        public void StartDraw(System.Action _callback)
        {
            // The reward is picked before the path is built, because ResetChooseList reads
            // m_RwdId.
            m_RwdId = GetRwdId();
            m_DrawStop = false;
            ResetChooseList();
            // A null callback keeps whatever callback was already stored instead of clearing it.
            if (_callback != null)
            {
                m_Callback = _callback;
            }
            m_CoverImg.gameObject.SetActive(true);

            // Test mode resolves the draw at once, without the cover animation.
            if (m_IsTest)
            {
                EndDraw();
                return;
            }
            StartCoroutine(CoverImgMove());
        }

        public bool IsDrawStop()
        {
            if (m_DrawStop)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Assumes m_RwdItemList has at least as many cells as the jackpot table has rows.
        /// </summary>
        void InitItems()
        {
            for (int i = 0; i < TDCreditJackpotItemTable.count; i++)
            {
                m_RwdItemList[i].Init(m_ParentPanel, i,m_IsTest);
            }
        }
    }
}
