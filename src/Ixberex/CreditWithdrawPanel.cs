/*
 * Withdrawal screen. It shows the point balance and the WeChat binding state, lists the cash-out
 * options from withdrawData as toggles, and tracks the selected option in m_CurItem. On open it
 * listens for point, withdraw info, user info and invite record updates and requests the invite
 * record. It also hides the banner ad, which OnClose shows again. Options claimed earlier are
 * recorded under PlayerPrefs keys "RedPackItem" plus the index, and UpdateItems hides them. A
 * withdrawal click checks binding, the claim record and the points in that order, then opens the
 * commit panel with the cash amount.
 */
using DG.Tweening;
using NORNERO.Channel;
using UnityEngine;
using UnityEngine.UI;

namespace Ixberex
{
    public class CreditWithdrawPanel : AbstractPanel
    {
        [SerializeField] private Text m_TxtTokens;
        [SerializeField] private Button m_BtnReport;
        [SerializeField] private Button m_BtnBind;
        [SerializeField] private ScrollRect m_Scroll;
        [SerializeField] private ToggleGroup m_ToggleGroup;
        [SerializeField] private Button m_BtnBack;
        [SerializeField] private Button m_BtnWithdraw;
        [SerializeField] private Text m_TxtNeed;
        [SerializeField] private Text m_TxtWechat;
        [SerializeField] private NetImageView m_Portrait;

        private Toggle[] m_Toggles;

        private CreditWithdrawItemBase[] m_WithdrawItems;
        private CreditWithdrawItemBase m_CurItem;
        bool m_CanWithdraw;
        /// <summary>
        /// Runs once at UI setup. The item views and toggles are collected from the toggle group in
        /// the same child order.
        /// </summary>
        protected override void OnUIInit()
        {
            m_BtnBack.onClick.AddListener(OnClickBack);
            m_BtnWithdraw.onClick.AddListener(OnClickWithdraw);
            m_BtnReport.onClick.AddListener(OnClickReport);
            m_BtnReport.gameObject.SetActive(false);
            m_BtnBind.onClick.AddListener(OnClickBind);
            UpdateWithDrawWayUI();
            m_WithdrawItems = m_ToggleGroup.GetComponentsInChildren<CreditWithdrawItemBase>();

            m_Toggles = m_ToggleGroup.GetComponentsInChildren<Toggle>();
            for (int i = 0; i < m_Toggles.Length; i++)
            {
                // Clearing first keeps any toggle from running OnTogglePick twice if setup runs
                // again.
                m_Toggles[i].onValueChanged.RemoveAllListeners();
                m_Toggles[i].onValueChanged.AddListener(OnTogglePick);
            }
        }

        protected override void OnPanelOpen(params object[] args)
        {
            // Reset on every open; only OnCreditInviteInfoFetched or a withdrawal click sets it
            // again.
            m_CanWithdraw = false;
            RegisterEvent(CreditEventID.OnCreditPtUpdate, UpdateToken);
            RegisterEvent(CreditEventID.OnCreditWithdrawInfoFetched, UpdateItems);
            RegisterEvent(CreditEventID.OnCreditUserInfoFetched, UpdateUI);
            RegisterEvent(CreditEventID.OnCreditInviteInfoFetched, OnCreditInviteInfoFetched);
            // The invite record arrives asynchronously through OnCreditInviteInfoFetched,
            // registered just above.
            TSingleton<CreditServerMgr>.S.GetInviteRecord();
            // The selection is read before UpdateItems, so the needed-points label can be filled
            // from m_CurItem right away.
            GetCurToggle();
            UpdateToken(0);
            UpdateItems(0);
            AdsManager.OnBannerAd(false);
        }

        /// <summary>
        /// An empty wechatId shows the bind button; otherwise it shows the nickname and loads the
        /// head image into the portrait.
        /// </summary>
        public void UpdateWithDrawWayUI()
        {

            if (string.IsNullOrEmpty(DataClassHandler<CreditLocalData>.data.wechatId))
            {
                m_TxtWechat.gameObject.SetActive(false);
                m_BtnBind.gameObject.SetActive(true);

            }
            else
            {
                m_TxtWechat.gameObject.SetActive(true);
                m_BtnBind.gameObject.SetActive(false);
                m_Portrait.imageUrl = DataClassHandler<CreditLocalData>.data.headImgurl;
                string nickName = DataClassHandler<CreditLocalData>.data.nickname;
                m_TxtWechat.text = nickName;
            }
        }

        void UpdateUI(int key, params object[] param)
        {
            UpdateWithDrawWayUI();
            Utils.Log("CreditWithdrawPanel UpdateUI:" + key + " _wechatId" + DataClassHandler<CreditLocalData>.data.wechatId);
        }

        /// <summary>
        /// Tells listeners the settings flow is done and shows the banner ad again that OnPanelOpen
        /// hid.
        /// </summary>
        protected override void OnClose()
        {
            base.OnClose();
            TSingleton<EventSystem>.S.Send(CreditEventID.OnCreditSettingBack);
            AdsManager.OnBannerAd(true);
        }

        void UpdateToken(int key, params object[] args)
        {

            // strPt holds hundredths, so "12345" is shown as 123.45; float.Parse throws if the
            // string is not numeric.
            m_TxtTokens.text = string.Format("{0}", float.Parse(DataClassHandler<CreditLocalData>.data.strPt) / 100);
        }

        /// <summary>
        /// Refreshes the option list and hides options already claimed; it is also called with key
        /// 1 after a repeated withdrawal click.
        /// </summary>
        void UpdateItems(int key, params object[] args)
        {
            Utils.Log("CreditWithdrawPanel UpdateItems");
            bool isLocalUpdate = false;
            // Reads the first entry without a bounds check, so withdrawData must hold at least one
            // item here.
            if ( DataClassHandler<CreditLocalData>.data.withdrawData.lstItems[0].cash != 30)
            {
                isLocalUpdate = true;
            }
            for (int i = 0; i < DataClassHandler<CreditLocalData>.data.withdrawData.lstItems.Count; i++)
            {
                // With no WeChat bound and a first cash value other than 30, the first six entries
                // get fixed amounts. Each needPt is cash times 100, for example 30 gives 3000.
                // Entries past the sixth are not touched.
                if (string.IsNullOrEmpty(DataClassHandler<CreditLocalData>.data.wechatId) & isLocalUpdate)
                {
                    if (i == 0)
                    {
                        DataClassHandler<CreditLocalData>.data.withdrawData.lstItems[0].cash = 30f;
                        DataClassHandler<CreditLocalData>.data.withdrawData.lstItems[0].needPt = 3000;
                    }
                    else if (i == 1)
                    {
                        DataClassHandler<CreditLocalData>.data.withdrawData.lstItems[1].cash = 8800f;
                        DataClassHandler<CreditLocalData>.data.withdrawData.lstItems[1].needPt = 880000;

                    }
                    else if (i == 2)
                    {
                        DataClassHandler<CreditLocalData>.data.withdrawData.lstItems[2].cash = 10000f;
                        DataClassHandler<CreditLocalData>.data.withdrawData.lstItems[2].needPt = 1000000;
                    }

                    else if (i == 3)
                    {
                        DataClassHandler<CreditLocalData>.data.withdrawData.lstItems[3].cash = 12000f;
                        DataClassHandler<CreditLocalData>.data.withdrawData.lstItems[3].needPt = 1200000;
                    }
                    else if (i == 4)
                    {
                        DataClassHandler<CreditLocalData>.data.withdrawData.lstItems[4].cash = 15000f;
                        DataClassHandler<CreditLocalData>.data.withdrawData.lstItems[4].needPt = 1500000;
                    }
                    else if (i == 5)
                    {
                        DataClassHandler<CreditLocalData>.data.withdrawData.lstItems[5].cash = 20000f;
                        DataClassHandler<CreditLocalData>.data.withdrawData.lstItems[5].needPt = 2000000;
                    }
                }
            }
            // Views beyond the data list are hidden; the rest depend on the stored claim record.
            for (int i = 0; i < m_WithdrawItems.Length; i++)
            {
                if (i < DataClassHandler<CreditLocalData>.data.withdrawData.lstItems.Count)
                {
                    // A missing key reads as -1, meaning unclaimed; any stored value of 0 or more
                    // hides that option.
                    if (PlayerPrefs.GetInt("RedPackItem" + i, -1) <= -1) 
                    {
                        m_WithdrawItems[i].gameObject.SetActive(true);

                        m_WithdrawItems[i].UpdateItem(i, DataClassHandler<CreditLocalData>.data.withdrawData.lstItems[i]);
                    }
                    else
                    {
                        m_WithdrawItems[i].gameObject.SetActive(false);
                        Utils.Log("CreditWithdrawPanel UpdateItems 关闭:" + i + "__" + PlayerPrefs.GetInt("RedPackItem" + i, -2).ToString());
                    }
                    Utils.Log("CreditWithdrawPanel UpdateItems2:" + PlayerPrefs.GetInt("RedPackItem" + i, -2).ToString());
                }
                else
                {
                    m_WithdrawItems[i].gameObject.SetActive(false);
                }
            }
            // Keeps the needed-points label in step after the data under the selected item may
            // have changed.
            if (m_CurItem != null)
            {
                m_TxtNeed.text = string.Format("所需金币 {0}", m_CurItem.needPt);
            }
        }

        /// <summary>
        /// Expects args[0] to be an invitation record SubData; an empty argument list is ignored.
        /// </summary>
        void OnCreditInviteInfoFetched(int key, params object[] args)
        {
            if (args == null || args.Length == 0)
            {
                return;
            }
            CreditHttpPortData.Get_Invitation_Record.SubData record = (CreditHttpPortData.Get_Invitation_Record.SubData)args[0];
            // Both the total and the valid invite counts must reach the remote threshold.
            if (record.total >= TSingleton<CreditRemoteConfMgr>.S.invitationHandler.inviteCountNeed
                && record.valid >= TSingleton<CreditRemoteConfMgr>.S.invitationHandler.inviteCountNeed)
            {
                m_CanWithdraw = true;
            }

        }

        /// <summary>
        /// Only the toggle turning on is handled, so the one switching off in the same group change
        /// is ignored.
        /// </summary>
        void OnTogglePick(bool isOn)
        {
            if (isOn)
            {
                GetCurToggle();
            }
        }

        void GetCurToggle()
        {
            // With no active toggle m_CurItem becomes null, and later withdrawal clicks do
            // nothing.
            m_CurItem = m_ToggleGroup.GetActive()?.GetComponent<CreditWithdrawItemBase>();

            if (m_CurItem != null)
            {
                m_TxtNeed.text = string.Format("所需金币 {0}", m_CurItem.needPt);
                Utils.Log("CreditWithdrawPanel GetCurToggle:" + m_CurItem.cash);

            }
            else
            {
                Utils.Log("CreditWithdrawPanel GetCurToggle:m_CurItem 为空");
            }
        }
        /// <summary>
        /// Clears the pending item id so nothing downstream treats an option as still chosen after
        /// leaving.
        /// </summary>
        void OnClickBack()
        {
            CloseSelfPanel();
            AdsManager.RedPackItemID = -1;
        }

        /// <summary>
        /// Checks run in order: WeChat bound, option not already claimed, enough points; each
        /// failure shows a tip and stops.
        /// </summary>
        void OnClickWithdraw()
        {
            if (string.IsNullOrEmpty(DataClassHandler<CreditLocalData>.data.wechatId))
            {
                AdsManager.ShowTips("请先绑定微信");
                return;
            }
            Utils.Log("CreditWithdrawPanel OnClickWithdraw");
            if (m_CurItem != null)
            {
                // AdsManager.isReceive blocks every option, not just the selected one; the list is
                // refreshed so claimed items disappear.
                if (PlayerPrefs.GetInt("RedPackItem" + m_CurItem.index, -1) > -1 || AdsManager.isReceive)
                {
                    AdsManager.ShowTips("你已经领取过了");
                    UpdateItems(1);
                    return;
                }
                // needPt is integer-divided by 100 before comparing with GetPts, so 3000 needs 30
                // and 3050 also needs 30.
                if (DataClassHandler<CreditLocalData>.data.GetPts() < m_CurItem.needPt / 100)
                {
                    AdsManager.channelClient.Call("ShowTips", "额度不足，无法提现");
                    return;
                }
                m_CanWithdraw = true;//强制可以提现
                if (m_CanWithdraw)
                {
                    // The chosen index and amount are stored on AdsManager before the commit panel
                    // opens.
                    AdsManager.RedPackItemID = m_CurItem.index;
                    AdsManager.RedPackNum = m_CurItem.cash;
                    Utils.Log("赋值:" + AdsManager.RedPackNum);
                    // The over-limit tip for more than 80 does not return, so the commit panel
                    // still opens with that amount.
                    if (AdsManager.RedPackNum > 80)
                    {
                        AdsManager.ShowTips("提现超额");
                    }
                    TMonoSingleton<UIMgr>.S.OpenTopPanel(CreditUI.CreditWithdrawCommitPanel, null, m_CurItem.cash);
                }
                else
                {
                    TMonoSingleton<UIMgr>.S.OpenTopPanel(CreditUI.CreditWithdrawConfirmPanel, null, m_CurItem.index);

                }

            }
        }

        void OnClickReport()
        {
            TMonoSingleton<UIMgr>.S.OpenTopPanel(CreditUI.CreditPopRecordPanel);
        }
        /// <summary>
        /// Starts a WeChat login only when unbound; the panel redraws the bound state when
        /// OnCreditUserInfoFetched arrives.
        /// </summary>
        void OnClickBind()
        {
            if (string.IsNullOrEmpty(DataClassHandler<CreditLocalData>.data.wechatId))
            {
                TSingleton<WeShareMgr>.S.Login(LoginType.Wechat);
                return;
            }
        }

        /// <summary>
        /// The hardware back key closes the panel the same way as the back button and blocks
        /// further back handling.
        /// </summary>
        public override BackKeyCodeResult OnBackKeyDown()
        {
            OnClickBack();
            return BackKeyCodeResult.PROCESS_AND_BLOCK;
        }
    }
}
