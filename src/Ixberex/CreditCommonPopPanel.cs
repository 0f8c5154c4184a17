/*
 * Pop-up panel whose text is set on each open by GetMsg, which subclasses override; the close
 * button is wired once at UI init.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Ixberex
{
    /// <summary>Shows a message from the credit server; closes on BtnClose.</summary>
    public class CreditCommonPopPanel : AbstractPanel
    {
        [SerializeField] private Text m_TxtMsg;
        [SerializeField] private Button m_BtnClose;

        protected override void OnUIInit()
        {
            m_BtnClose.onClick.AddListener(CloseSelfPanel);
        }

        protected override void OnPanelOpen(params object[] args)
        {
            m_TxtMsg.text = GetMsg(args);
        }

        protected virtual string GetMsg(object[] args)
        {
            // args[0] must be a string; any other type throws on the cast.
            return (string)args[0];
        }
    }
}
