/*
 * Checks services outside the credit system: claiming main tasks and keeping them across a
 * restart, the channel store and ads clients with their stubs, reward ads through AdHelper, crash
 * reporting and analytics settings, and the clip panel. The store and ads tests build their
 * clients directly without starting the game. The settings test changes the shared SDKConfig
 * values and puts them back in a finally block, so tests that run later see the original settings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ixberex;
using NORNERO.ChannelAds.Common;
using NORNERO.ChannelSDK.Common;
using StubsAndroid;
using SydaTia.Game;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class ServicesTests
    {
        static int[] TaskIds()
        {
            // The ids of the current main tasks, in list order.
            return MainTaskMgr.S.CurTaskList.Select(t => t.GetId()).ToArray();
        }

        [Fact]
        public void ClaimingMainTaskGrantsRewardAndRefillsList()
        {
            Game.Fresh();
            PlayerInfoData player = GameDataMgr.S.GetPlayerInfoData();
            Assert.Equal(new[] { 1, 2, 3 }, TaskIds());

            // Claiming task 1 gives 100 coins. The claimed task leaves the list, and the next id
            // is added at the end.
            MainTaskMgr.S.ClaimReward(MainTaskMgr.S.CurTaskList[0]);
            Assert.Equal(100, player.coinNum);
            Assert.Equal(new[] { 2, 3, 4 }, TaskIds());

            // Index 1 now holds task 3, which gives 5 diamonds. The list keeps its order, becoming
            // 2, 4, 5.
            MainTaskMgr.S.ClaimReward(MainTaskMgr.S.CurTaskList[1]);
            Assert.Equal(5, player.diamondNum);
            Assert.Equal(new[] { 2, 4, 5 }, TaskIds());

            // Task 2 gives another 100 coins, so the total reaches 200.
            MainTaskMgr.S.ClaimReward(MainTaskMgr.S.CurTaskList[0]);
            Assert.Equal(200, player.coinNum);
            Assert.Equal(new[] { 4, 5, 6 }, TaskIds());
            Game.NoErrors();
        }

        [Fact]
        public void ClaimedTasksAndRewardsSurviveRestart()
        {
            Game.Fresh();
            // Index 1 holds task 2 here. Both its 100 coins and the list without it (1, 3, 4) must
            // be read back from saved data after the restart.
            MainTaskMgr.S.ClaimReward(MainTaskMgr.S.CurTaskList[1]);
            Game.Restart();

            Assert.Equal(100, GameDataMgr.S.GetPlayerInfoData().coinNum);
            Assert.Equal(new[] { 1, 3, 4 }, TaskIds());
            Game.NoErrors();
        }

        [Fact]
        public void StoreClientBuildsProductsAndAnswersPurchases()
        {
            var store = new ChannelClient();
            var seen = new List<string>();
            store.OnPurchaseFailed += (s, e) => seen.Add("failed " + e.Message);
            store.OnPurchaseSuccess += (s, e) => seen.Add("paid " + e.Message);
            store.OnResumePurchase += (s, e) => seen.Add("resumed " + e.Message);
            var gems = new ProductInfo("gems", "Gems", "100 gems", "6");
            store.ConstructItem(gems);
            store.ConstructItem(new[] { new ProductInfo("vip", "VIP", "no ads", "30") });

            ProductInfo read = store.GetProductInfo("gems");
            Assert.Equal(new[] { "gems", "Gems", "100 gems", "6" }, new[] { read.getProductID(), read.getProductName(), read.getProductDes(), read.getProductPrice() });
            // An unknown product id returns null. GetProductInfos lists products in the order they
            // were added.
            Assert.Null(store.GetProductInfo("coins"));
            Assert.Equal(new[] { "gems", "vip" }, store.GetProductInfos().Select(p => p.getProductID()));

            // Without a grant the purchase fails. GrantNextPurchase makes the following purchase
            // succeed. The first CheckPay finds nothing pending, and the second reports the
            // granted vip purchase as resumed.
            store.InitiatePurchase("gems");
            ChannelClientStub.GrantNextPurchase();
            store.InitiatePurchase(gems);
            store.CheckPay();
            ChannelClientStub.GrantPendingPurchase("vip");
            store.CheckPay();
            Assert.Equal(new[] { "failed gems", "paid gems", "resumed vip" }, seen);
        }

        [Fact]
        public void AdsClientLoadsAndShowsWithEventsInOrder()
        {
            var ads = new ChannelAdsClient();
            var seen = new List<string>();
            ads.OnAdLoaded += (s, e) => seen.Add("loaded");
            ads.OnAdFailedToLoad += (s, e) => seen.Add("failed");
            ads.OnAdOpening += (s, e) => seen.Add("opening");
            ads.OnAdStarted += (s, e) => seen.Add("started");
            ads.OnAdRewarded += (s, e) => seen.Add("rewarded " + e.Message);
            ads.OnVideoCloseAfterComplete += (s, e) => seen.Add("complete");
            ads.OnAdClosed += (s, e) => seen.Add("closed");
            ads.CreateChannelAds(new object[] { "r1", "i1", "b1" });

            // Showing before loading raises only the failed event.
            ads.ShowChannelAds("r1");
            Assert.False(ads.IsLoaded());
            ads.LoadChannelAds();
            Assert.True(ads.IsLoaded());
            // The rewarded event carries the ad id that was shown.
            ads.ShowChannelAds("r1");
            Assert.Equal(new[] { "failed", "loaded", "opening", "started", "rewarded r1", "complete", "closed" }, seen);

            seen.Clear();
            // Creating with a single id makes ShowChannelAds without an argument use that id.
            ads.CreateChannelAds("r2");
            ads.LoadChannelAds();
            ads.ShowChannelAds();
            Assert.Equal(new[] { "loaded", "opening", "started", "rewarded r2", "complete", "closed" }, seen);
        }

        [Fact]
        public void RewardAdRunsOkAfterRewardAndFailsWhenNotLoaded()
        {
            Game.Fresh();
            int ok = 0, fail = 0, ok2 = 0, fail2 = 0;
            // The second ad is asked for while the first is still showing: not loaded then.
            AdHelper.S.ShowRewardAD(() =>
            {
                ok++;
                AdHelper.S.ShowRewardAD(() => ok2++, "t", () => fail2++, "p");
            }, "t", () => fail++, "p");

            Assert.Equal(new[] { 1, 0, 0, 1 }, new[] { ok, fail, ok2, fail2 });
            Assert.True(AdsManager.isRewardAd());
            Game.NoErrors();
        }

        [Fact]
        public void AnalyticsAndCrashReportingFollowSettings()
        {
            BuglyConfig bugly = SDKConfig.S.buglyConfig;
            DataAnalysisConfig analysis = SDKConfig.S.dataAnalysisConfig;
            var saved = (bugly.isEnable, bugly.isDebugMode, bugly.buglyID_Android, analysis.isEnable);
            TextWriter console = Console.Out;
            var log = new StringWriter();
            // The settings belong to the shared SDKConfig singleton, so the finally block restores
            // them even when an assert fails.
            try
            {
                (bugly.isEnable, bugly.isDebugMode, bugly.buglyID_Android) = (true, true, "A1");
                Game.Fresh();
                Assert.Equal(("A1", true), (BuglyAgent.AppId, BuglyAgent.IsDebugMode));
                bugly.isDebugMode = false;
                bugly.buglyID_Android = "A2";
                // Init applies the changed id and debug flag again. With crash reporting disabled,
                // the next Init leaves the previous id, A2, in place.
                BuglyMgr.S.Init();
                Assert.Equal(("A2", false), (BuglyAgent.AppId, BuglyAgent.IsDebugMode));
                (bugly.isEnable, bugly.buglyID_Android) = (false, "A3");
                BuglyMgr.S.Init();
                Assert.Equal("A2", BuglyAgent.AppId);

                GDTActionStub.Logged.Clear();
                GDTAction.S.LogAction("Register");
                GDTAction.S.LogAction("Pay", new Dictionary<string, string> { { "value", "6" } });
                // Each action is logged by name, and parameters are appended as JSON.
                Assert.Equal(new[] { "Register", "Pay {\"value\":\"6\"}" }, GDTActionStub.Logged);

                // Console output is captured: a custom event is written as "name: value" only
                // while analysis is enabled.
                Console.SetOut(log);
                DataAnalysisMgr.S.CustomEvent("UseItem", "On");
                analysis.isEnable = false;
                DataAnalysisMgr.S.CustomEvent("UseItem", "Off");
                Assert.Contains("UseItem: On", log.ToString());
                Assert.DoesNotContain("Off", log.ToString());
            }
            finally
            {
                Console.SetOut(console);
                (bugly.isEnable, bugly.isDebugMode, bugly.buglyID_Android, analysis.isEnable) = saved;
            }
            Game.NoErrors();
        }

        [Fact]
        public void ClipPanelShowsClipOverTargetThenHides()
        {
            // Nothing in the game opens UIClipPanel; opened here as its OnPanelOpen expects.
            Game.Fresh();
            Transform target = UIMgr.S.GetPanel(UIID.CubeModeGamePanel).transform.Find("HammerTool");
            AbstractPanel panel = UIMgr.S.OpenPanel(UIID.UIClipPanel, target, 1f, new Vector3(0.5f, 0.25f, 0));
            Transform clip = panel.GetComponentInChildren<UIClipImage>().transform;

            Assert.True(Game.IsOpen(UIID.UIClipPanel));
            Assert.Equal(target.position, clip.position);
            // For the offset passed here the scale equals one plus the offset on each axis.
            Assert.Equal(new Vector3(1.5f, 1.25f, 1), clip.localScale);
            Game.Run(0.8f);
            Assert.True(clip.gameObject.activeSelf);
            // The clip is still shown after 0.8 seconds and has been hidden by 1.2 seconds.
            Game.Run(0.4f);
            Assert.False(clip.gameObject.activeSelf);
            Game.NoErrors();
        }
    }
}
