// Stands in for Java com.selvirex.wechat.WeChatClient (WeChat login and payout).
using System;
using System.Text.Json;

namespace StubsAndroid
{
    [JavaClass("com.selvirex.wechat.WeChatClient")]
    public static class WeChatClientStub
    {
        public const string Nickname = "WeChatUser";
        public static readonly string OpenId = "wx_" + Guid.NewGuid().ToString("N");

        public static string login()
        {
            return JsonSerializer.Serialize(new { openId = OpenId, nickname = Nickname });
        }

        public static bool payout(float amount)
        {
            return amount > 0;
        }
    }
}
