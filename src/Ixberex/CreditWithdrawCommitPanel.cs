/*
 * Confirmation panel for a withdrawal: opening shows the amount passed in, and confirm sends the
 * withdraw request for the item at AdsManager.RedPackItemID, then closes.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Ixberex
{
    /// <summary>Shows the chosen item's cash (hundredths); confirm withdraws it.</summary>
    public class CreditWithdrawCommitPanel : AbstractPanel
    {
        [SerializeField] private Text m_TxtCash;
        [SerializeField] private Button m_BtnConfirm;
        [SerializeField] private Button m_BtnClose;

        protected override void OnUIInit()
        {
            m_BtnConfirm.onClick.AddListener(OnClickConfirm);
            m_BtnClose.onClick.AddListener(CloseSelfPanel);
        }

        protected override void OnPanelOpen(params object[] args)
        {
            // args[0] must be a boxed float, not an int, in hundredths: 3000f shows "30元".
            m_TxtCash.text = (float)args[0] / 100 + "元";
        }

        void OnClickConfirm()
        {
            string id = DataClassHandler<CreditLocalData>.data.withdrawData.lstItems[global::AdsManager.RedPackItemID].id;
            TSingleton<CreditServerMgr>.S.WithdrawRequest(id, "", "");
            CloseSelfPanel();
        }
    }
}
