using UnityEngine;

namespace Ixberex
{
    /// <summary>WeChat sign-in and red-pack payout through the Java WeChat client.</summary>
    public class WeShareMgr : TSingleton<WeShareMgr>
    {
        private const string CLIENT_CLASS = "com.selvirex.wechat.WeChatClient";

        private AndroidJavaClass m_Client;

        private AndroidJavaClass Client
        {
            get
            {
                if (m_Client == null)
                {
                    m_Client = new AndroidJavaClass(CLIENT_CLASS);
                }
                return m_Client;
            }
        }

        /// <summary>Signs in and binds the returned token to the credit account.</summary>
        public void Login(LoginType type)
        {
            if (type != LoginType.Wechat)
            {
                Log.e("WeShareMgr: unsupported login " + type);
                return;
            }
            string token = Client.CallStatic<string>("login");
            Log.i("WeShareMgr login: " + token);
            if (string.IsNullOrEmpty(token))
            {
                TSingleton<FloatMessage>.S.ShowMsg("微信登录失败");
                return;
            }
            TSingleton<CreditServerMgr>.S.BindUserWechat(CreditHttpConfig.wxAppid, token);
        }

        /// <summary>Pays amount yuan out; on success takes it from the balance and marks the withdrawn item.</summary>
        public void RedPack(float amount)
        {
            bool ok = Client.CallStatic<bool>("payout", amount);
            Log.i("WeShareMgr payout " + amount + ": " + ok);
            if (!ok)
            {
                TSingleton<FloatMessage>.S.ShowMsg("提现失败，请稍后再试");
                return;
            }
            // RedPackNum is in hundredths, like the balance.
            DataClassHandler<CreditLocalData>.data.SetPtCount((BigInteger)(-AdsManager.RedPackNum));
            if (AdsManager.RedPackItemID >= 0)
            {
                PlayerPrefs.SetInt("RedPackItem" + AdsManager.RedPackItemID, AdsManager.RedPackItemID);
            }
            TSingleton<EventSystem>.S.Send(CreditEventID.OnCreditWithdrawProgressed);
            TSingleton<FloatMessage>.S.ShowMsg("提现成功");
        }
    }
}
