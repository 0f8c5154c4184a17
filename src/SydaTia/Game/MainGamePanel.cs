/*
 * Runs the home menu: the two mode buttons start a game through GameWorldMgr and close the menu,
 * and the claim button opens GetBonusPanel with the bonus value in hundredths. The shown balance
 * comes from strPt in CreditLocalData, read as hundredths. It is refreshed on open, on close, and
 * whenever OnCreditPtUpdate fires while the panel is open.
 */
using Ixberex;
using UnityEngine;
using UnityEngine.UI;

namespace SydaTia.Game
{
    public class MainGamePanel : AbstractPanel
    {
        [SerializeField]private Button m_ClassicModeBtn;
        [SerializeField]private Button m_CubeModeBtn;
        [SerializeField]private Button m_ClaimBtn;
        [SerializeField]private Text m_BonusValueText;
        [SerializeField]private Text m_ClassicModeText;
        [SerializeField]private Text m_CubeModeText;
        protected override void OnUIInit()
        {
            base.OnUIInit();
            m_ClassicModeBtn.onClick.AddListener(() =>
            {
                TMonoSingleton<AudioMgr>.S.PlaySound("logo_btn");
                TSingleton<GameWorldMgr>.S.PlayClassicMode();
                CloseSelfPanel();
            });
            m_CubeModeBtn.onClick.AddListener(() =>
            {
                TMonoSingleton<AudioMgr>.S.PlaySound("logo_btn");
                TSingleton<GameWorldMgr>.S.PlayCubeMode();
                CloseSelfPanel();
            });
            m_ClaimBtn.onClick.AddListener(() =>
            {
                TMonoSingleton<AudioMgr>.S.PlaySound("logo_btn");
                // The value is passed as an int of hundredths, so 1.234 becomes 123.
                TMonoSingleton<UIMgr>.S.OpenPanel(UIID.GetBonusPanel, Mathf.RoundToInt(TSingleton<BonusMgr>.S.GetBonusValue() * 100));
            });
        }
        private void RegisterEvent()
        {
            // Registered in OnPanelOpen and removed in OnClose, so UpdatePt only runs between the
            // two.
            TSingleton<EventSystem>.S.Register(CreditEventID.OnCreditPtUpdate, UpdatePt);
        }

        private void UnregisterEvent()
        {
            TSingleton<EventSystem>.S.UnRegister(CreditEventID.OnCreditPtUpdate, UpdatePt);
        }

        protected override void OnPanelOpen(params object[] args)
        {
            base.OnPanelOpen(args);
            RegisterEvent();
            TSingleton<MusicMgr>.S.PlayBgMusic("logo_bgm");
            string str = DataClassHandler<CreditLocalData>.data.strPt;
            // strPt holds hundredths, so "1250" shows as 12.5; a non-numeric string makes
            // float.Parse throw.
            m_BonusValueText.text = (float.Parse(str)/100).ToString()+"元";
        }

        protected override void OnClose()
        {
            base.OnClose();
            UnregisterEvent();
            string str = DataClassHandler<CreditLocalData>.data.strPt;
            m_BonusValueText.text = (float.Parse(str)/100).ToString()+"元";
        }

        private void HandleEvent(int id, params object[] param)
        {
        }

        private void UpdatePt(int key, params object[] args)
        {
            // Ignores the event key and args and rereads the stored value instead.
            string str = DataClassHandler<CreditLocalData>.data.strPt;
            m_BonusValueText.text = (float.Parse(str)/100).ToString()+"元";
        }
    }
}
