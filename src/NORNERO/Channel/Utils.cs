/*
 * Holds the fully qualified Java class and interface names that the Android proxy clients hand to
 * AndroidJavaClass, AndroidJavaObject and AndroidJavaProxy, plus a logging helper that puts a
 * fixed prefix on every message.
 */
using UnityEngine;



namespace NORNERO.Channel
{
    public class Utils
    {
        public const string UnityActivityClassName = "com.unity3d.player.UnityPlayer";
        public const string ChannelClassName = "com.selvirex.toponsdk.channel.ChannelClient";
        public const string ChannelListenerName = "com.selvirex.toponsdk.channel.API.IChannelControlListener";
        public const string ChannelAdsListenerName = "com.selvirex.toponsdk.channelAd.API.IChannelAdsListener";
        public const string ChannelAdsClassName = "com.selvirex.toponsdk.channelAd.ChannelAdsClient";

        public static void CheckInitialization()
        {

        }

        public static void Log(string _str)
        {
            Debug.Log("Unity_SELVIREX_Channer:" + _str);
        }

    }
}
