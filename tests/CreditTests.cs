/*
 * Drives the credit features against the credit server that the harness runs in-process, one fresh
 * install per test. Tests call CreditServerMgr or put a credit widget on the game panel, then wait
 * for an event, a balance change or panel text. Helpers record events raised through EventSystem
 * (On), turn callback calls into blocking results (Wait), send requests to an unused port so they
 * fail (Down) and load widget prefabs (Put). The balance is the "RedPack" float in PlayerPrefs.
 * Most tests end with Game.NoErrors, so any engine error logged on the way fails the test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CreditServerStub;
using Ixberex;
using SydaTia.Game;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;
using PD = Ixberex.CreditHttpPortData;

namespace Tests
{
    public class CreditTests
    {
        /// <summary>
        /// These shortcuts are expression-bodied, so each read looks up the data and singletons
        /// again and sees whatever Game.Fresh or Game.Restart loaded last.
        /// </summary>
        static CreditLocalData D => DataClassHandler<CreditLocalData>.data;
        static CreditJackpotData J => DataClassHandler<CreditJackpotData>.data;
        static CreditServerMgr M => CreditServerMgr.S;
        static float Bal => PlayerPrefs.GetFloat("RedPack");
        static AbstractPanel Panel => UIMgr.S.GetPanel(UIID.CubeModeGamePanel);

        /// <summary>
        /// Every event with this id appends its argument array to the returned list as it fires, so
        /// tests can poll Count inside Game.Until. The list can also be read at once for events
        /// raised synchronously.
        /// </summary>
        static List<object[]> On(CreditEventID id)
        {
            var got = new List<object[]>();
            EventSystem.S.Register(id, (k, a) => got.Add(a));
            return got;
        }

        /// <summary>
        /// The callback stores the answer and Game.Until steps frames until it is non-null. This is
        /// why T must be a class: null means the answer has not arrived yet. If no answer comes
        /// within Game.Until's limit, the assert fails the test.
        /// </summary>
        static T Wait<T>(Action<Action<T>> call) where T : class
        {
            T r = null;
            call(x => r = x);
            Assert.True(Game.Until(() => r != null));
            return r;
        }

        /// <summary>
        /// The finally block puts the real URL back even if call throws. Tests wait for the failure
        /// only after Down has returned and the URL has already been restored.
        /// </summary>
        static void Down(Action call)
        {
            string url = CreditHttpConfig.serverUrl;
            CreditHttpConfig.serverUrl = "http://127.0.0.1:" + CreditServer.FreePort() + "/";
            try { call(); } finally { CreditHttpConfig.serverUrl = url; }
        }

        // The credit widgets no game panel holds, put on the open game panel as their panel would.
        static T Put<T>(string prefab) where T : Component
        {
            // The prefab is loaded from the Credit folder under Resources and parented to
            // whichever game panel is open at call time.
            return Object.Instantiate(Resources.Load<GameObject>("Credit/" + prefab), Panel.transform).GetComponent<T>();
        }

        static string[] Texts(Component c, string node)
        {
            // GetComponentsInChildren skips inactive objects by default, so only active Text nodes
            // are counted, in hierarchy order.
            return c.GetComponentsInChildren<Text>().Where(t => t.name == node).Select(t => t.text).ToArray();
        }

        [Fact]
        public void AccountRegistersGuestThenWechatAndStartFetchesInfo()
        {
            Game.Fresh();
            // Game.Fresh has already registered a guest, so a user id and a guest nickname exist
            // before any wechat call.
            string guest = D.userId;
            Assert.StartsWith("游客", D.nickname);
            var fetched = On(CreditEventID.OnCreditUserInfoFetched);

            // The openId is built from the guest id, so it differs on each install. Binding keeps
            // the same user id and fills in the wechat id and nickname.
            M.RegisterWechat(CreditHttpConfig.wxAppid, "{\"openId\":\"wx" + guest + "\",\"nickname\":\"小明\"}");
            Assert.True(Game.Until(() => fetched.Count == 1));
            Assert.Equal((guest, "wx" + guest, "小明"), (D.userId, D.wechatId, D.nickname));

            // The nickname is overwritten and saved. After the restart it can only become 小明 again
            // if the startup fetch of user info succeeds, while the saved user id carries over
            // unchanged.
            D.nickname = "old";
            DataClassHandler<CreditLocalData>.Save();
            Game.Restart();
            Assert.True(Game.Until(() => D.nickname == "小明"));
            Assert.Equal(guest, D.userId);
            Game.NoErrors();
        }

        [Fact]
        public void MissionsSubmitMultiplyQueryAndInfo()
        {
            Game.Fresh();
            float b = Bal;
            var verified = On(CreditEventID.OnCreditMissionVerified);
            var doubled = On(CreditEventID.OnCreditMissionDoubled);

            // The two-argument submit changes the balance and raises the verified event before
            // returning, which is why Single is read without waiting. With a starting balance of 0
            // the money text would read 880/100, that is "8.8元".
            M.MissionSubmit("first_bonus", 880);
            Assert.Equal(b + 880, Bal);
            Assert.Equal((b + 880) / 100 + "元", Game.Text("MoneyText"));
            var local = (PD.Mission_Submit.SubData)verified.Single()[0];
            Assert.Equal((880, "first_bonus"), (local.coin_delta, local.record.mission_id));

            // Server forms: the balance gets the account's current_coin added (first-commit rule).
            var sub = Wait<PD.Mission_Submit.SubData>(cb => M.MissionSubmit("first_bonus", cb, 30));
            // The balance steps follow the answers' current_coin: 880+30=910, then 910+60=970
            // after the doubling, then 970+70=1040 after the last submit.
            Assert.Equal((30, 30), (sub.coin_delta, sub.current_coin));
            Assert.Equal(b + 910, Bal);
            M.MissionSubmitMultple("first_bonus", sub.record.id, 2);
            Assert.True(Game.Until(() => doubled.Count == 1));
            var twice = (PD.Mission_Submit_Multi.SubData)doubled[0][0];
            // Doubling record 30 with factor 2 adds another 30, so the account's current_coin goes
            // from 30 to 60.
            Assert.Equal((30, 60), (twice.coin_delta, twice.current_coin));
            Assert.Equal(b + 970, Bal);
            M.MissionSubmit(null, 5, 0, 2);
            Assert.True(Game.Until(() => verified.Count == 2));
            Assert.Equal((10, 70), (((PD.Mission_Submit.SubData)verified[1][0]).coin_delta, ((PD.Mission_Submit.SubData)verified[1][0]).current_coin));
            Assert.Equal(b + 1040, Bal);

            var queried = On(CreditEventID.OnCreditMissionCompletionQueried);
            // Only the server submit of first_bonus counts here: the count is 1, while the
            // account's total record count is 2.
            M.QueryCompletionRecordCount("first_bonus");
            Assert.True(Game.Until(() => queried.Count == 1));
            Assert.Equal(1, queried[0][0]);
            Assert.Equal(2, Wait<PD.Mission_Query.DataReceive>(cb => M.QueryMissionCompletion(cb)).data.total);
            M.QueryGlobalMissionCompletion();
            // The global query updates the achievement map kept in the local data.
            Assert.True(Game.Until(() => D.achievementData.GetAchieveMap()["first_bonus"].count == 1));
            var info = On(CreditEventID.OnCreditMissionInfoFetched);
            M.GetMissionInfo();
            Assert.True(Game.Until(() => info.Count == 1));
            Assert.Contains(((PD.Get_Mission_Info.DataReceive)info[0][0]).data.missions, m => m.id == "daily_popcoin");
            Game.NoErrors();
        }

        [Fact]
        public void WithdrawInfoAndExchange()
        {
            Game.Fresh();
            // The list is emptied first, so the assertions below can only pass on items the fetch
            // itself put in.
            D.withdrawData.lstItems.Clear();
            var fetched = On(CreditEventID.OnCreditWithdrawInfoFetched);
            M.GetWithdrawInfos();
            Assert.True(Game.Until(() => fetched.Count == 1));
            Assert.Equal(new[] { "w0", "w1", "w2", "w3", "w4", "w5" }, D.withdrawData.lstItems.Select(i => i.id));
            Assert.Equal((30f, 3000), (D.withdrawData.lstItems[0].cash, D.withdrawData.lstItems[0].needPt));

            // The account first gets coins through a server mission.
            Wait<PD.Mission_Submit.SubData>(cb => M.MissionSubmit("single", cb, 100));
            float b = Bal;
            var progressed = On(CreditEventID.OnCreditWithdrawProgressed);
            // An empty second argument is refused at once with false. A non-empty one is accepted
            // and the answer then arrives as a progress event.
            Assert.False(M.RequestExchange("w0", ""));
            Assert.True(M.RequestExchange("w0", "a@b.c"));
            Assert.True(Game.Until(() => progressed.Count == 1));
            Assert.Equal(b + 70, Bal);
            Game.NoErrors();
        }

        [Fact]
        public void InviteCodeBindsOnceAndInviterSeesRecords()
        {
            Game.Fresh();
            // The inviter's id and data folder are kept so the test can return to this install
            // later.
            string inviter = D.userId, dir = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
            // A separate CreditHttpHandler asks the server for the inviter's invite code.
            string code = Wait<PD.UserDataReceive>(cb => new CreditHttpHandler().GetUserInfo(inviter, cb)).data.invite_code;

            // A second fresh install acts as the invitee.
            Game.Fresh();
            float b = Bal;
            var award = On(CreditEventID.OnCreditInviteAward);
            M.BindInviteCode(code);
            Assert.True(Game.Until(() => award.Count == 1));
            Assert.Equal(b + 100, Bal);
            Assert.Equal("成功受邀,奖励100金币", FloatMessage.S.LastMsg);
            // Binding the same code again opens the common pop panel instead and leaves the
            // balance as it was.
            M.BindInviteCode(code);
            Assert.True(Game.Until(() => Game.IsOpen(CreditUI.CreditCommonPopPanel)));
            Assert.Equal(b + 100, Bal);
            Wait<PD.Mission_Submit.SubData>(cb => M.MissionSubmit("single", cb, 10));

            // Pointing GAME_DATA_PATH back at the first folder and restarting loads the inviter's
            // saved data.
            Environment.SetEnvironmentVariable("GAME_DATA_PATH", dir);
            Game.Restart();
            var records = On(CreditEventID.OnCreditInviteInfoFetched);
            Game.Click("ClaimBtn");
            Assert.True(Game.Until(() => records.Count == 1));
            // The inviter then counts one valid invite and one draw.
            Assert.Equal((1, 1), (J.m_InviteValid, J.m_CurrentDrawCount));
            Game.NoErrors();
        }

        [Fact]
        public void StoredDataRankingAndServerTime()
        {
            Game.Fresh();
            Assert.Equal("7", Wait<PD.Store_Data.DataReceive>(cb => M.StoreUserData("level", "7", cb)).data.value);
            Assert.Equal("7", Wait<PD.Retrieve_Data.DataReceive>(cb => M.RetrieveUserData("level", cb)).data.value);
            // An unknown key comes back as an empty string, not as a failure.
            Assert.Equal("", Wait<PD.Retrieve_Data.DataReceive>(cb => M.RetrieveUserData("none", cb)).data.value);

            Wait<PD.Mission_Submit.SubData>(cb => M.MissionSubmit("single", cb, 40));
            var list = Wait<PD.User_Ranking.DataReceive>(cb => M.RequestUserRanking(1000, cb)).data.list;
            // The ranking row is matched on the local nickname, with its value as the string "40".
            Assert.Contains(list, r => r.name == D.nickname && r.value == "40");

            bool ok = false;
            M.GetServerTime(() => ok = true);
            Assert.True(Game.Until(() => ok));
            // ServerTimestamp holds Unix seconds. It must fall within the minute before the
            // assertion.
            Assert.InRange(long.Parse(M.ServerTimestamp), DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 60, DateTimeOffset.UtcNow.ToUnixTimeSeconds());
            Game.NoErrors();
        }

        [Fact]
        public void ServerErrorsReachTheirHandling()
        {
            Game.Fresh();
            string user = D.userId;
            float b = Bal;
            bool called = false;
            // With an unknown user id the server rejects the submit. The callback never runs, only
            // a float message is shown, no pop panel opens and the balance stays the same.
            D.userId = "nobody";
            M.MissionSubmit("single", _ => called = true, 50);
            Assert.True(Game.Until(() => FloatMessage.S.LastMsg == "任务提交失败"));
            Assert.False(called || Game.IsOpen(CreditUI.CreditCommonPopPanel));
            Assert.Equal(b, Bal);

            D.userId = user;
            // The exchange request is accepted locally, but the server's refusal is shown in the
            // common pop panel and the balance stays the same.
            Assert.True(M.RequestExchange("w5", "a@b.c"));
            Assert.True(Game.Until(() => Game.IsOpen(CreditUI.CreditCommonPopPanel)));
            Assert.Equal("金币不足", Game.Text("TxtMsg"));
            Assert.Equal(b, Bal);
            Game.Click("BtnClose");
            Assert.False(Game.IsOpen(CreditUI.CreditCommonPopPanel));

            // With a null user id and an empty payload, binding fails with both a float message
            // and the pop panel. The user id comes back as the same guest, and no wechat id is
            // stored.
            D.userId = null;
            M.RegisterWechat(CreditHttpConfig.wxAppid, "");
            Assert.True(Game.Until(() => D.userId == user));
            Assert.Equal("微信绑定失败", FloatMessage.S.LastMsg);
            Assert.True(Game.IsOpen(CreditUI.CreditCommonPopPanel));
            Assert.True(string.IsNullOrEmpty(D.wechatId));

            var timeout = On(CreditEventID.OnCreditRequestTimeout);
            bool ok = false, failed = false;
            Down(() => M.GetServerTime(() => ok = true, () => failed = true));
            Assert.True(Game.Until(() => failed));
            Assert.False(ok);
            // Exactly one timeout event fires, and its first argument is "health".
            Assert.Equal("health", timeout.Single()[0]);
            Game.NoErrors();
        }

        [Theory]
        [InlineData(1, 10, 0, 0, 0)]
        [InlineData(5, 0, 1, 0, 0)]
        [InlineData(13, 0, 0, 1, 0)]
        [InlineData(0, 0, 0, 0, 1)]
        public void JackpotDrawGrantsByType(int seed, int coin, int bag, int phone, int super)
        {
            Game.Fresh();
            var group = Put<CreditDrawGroup>("CreditDrawGroup");
            group.Init(Panel);
            var items = group.GetComponentsInChildren<CreditDrawItemBase>();
            Assert.Equal(new[] { "0.1元红包", "金币袋碎片x1", "手机碎片x1" }, Texts(group, "TxtDes").Take(3));
            Assert.Equal("jackpot_phone", items[2].GetComponentInChildren<Image>().sprite.name);
            float b = Bal;
            int done = 0;

            UnityEngine.Random.InitState(seed);
            group.StartDraw(() => done++);
            // One second in, the draw is still running. After three seconds it has stopped, the
            // pop panel is open, the done callback has run once and the cover is hidden.
            Game.Run(1f);
            Assert.False(group.IsDrawStop() || Game.IsOpen(CreditUI.CreditJackpotPopPanel));
            Game.Run(2f);
            Assert.True(group.IsDrawStop() && Game.IsOpen(CreditUI.CreditJackpotPopPanel));
            Assert.Equal(1, done);
            Assert.False(group.transform.Find("Cover").gameObject.activeSelf);
            Assert.Equal((b + coin, (float)bag, (float)phone, (float)super), (Bal, J.m_TotalCoinsChip, J.m_PhoneChip, J.m_SuperPhoneChip));
            // Only phone and super phone results add to the draw items. For seed 13 the m_DrawNum
            // values sum to 1, and for seeds 1 and 5 to 0.
            Assert.Equal(phone + super, J.m_DrawItems.Sum(d => d.m_DrawNum));
            Game.NoErrors();
        }

        [Fact]
        public void RequestTimeoutEndsPendingDrawOnly()
        {
            Game.Fresh();
            var group = Put<CreditDrawGroup>("CreditDrawGroup");
            group.Init(Panel);
            // With no draw running, a request timeout leaves both counters as they were.
            J.m_CurrentDrawCount = 2;
            bool failed = false;
            Down(() => M.GetServerTime(null, () => failed = true));
            Assert.True(Game.Until(() => failed));
            Assert.Equal((0, 2), (J.m_DrawnCount, J.m_CurrentDrawCount));

            int done = 0;
            // With a draw running, the timeout ends it. The done callback runs, m_DrawnCount goes
            // from 0 to 1 and m_CurrentDrawCount from 2 to 1.
            group.StartDraw(() => done++);
            failed = false;
            Down(() => M.GetServerTime(null, () => failed = true));
            Assert.True(Game.Until(() => failed));
            Assert.Equal((1, 1, 1), (done, J.m_DrawnCount, J.m_CurrentDrawCount));
            Assert.False(group.IsDrawStop() || group.transform.Find("Cover").gameObject.activeSelf);
            Game.NoErrors();
        }

        [Fact]
        public void TaskGroupsListItemsAndRefreshOnTaskChecked()
        {
            Game.Fresh();
            var daily = Put<CreditDailyTaskGroup>("CreditDailyTaskGroup");
            var achieve = Put<CreditAchievementGroup>("CreditAchievementGroup");
            daily.InitItems(Panel);
            achieve.InitItems(Panel);
            Assert.Equal(new[] { "今日领取红包5次", "今日点击金币3次" }, Texts(daily, "TxtName"));
            Assert.Equal(new[] { "0/5", "0/3" }, Texts(daily, "TxtProgress"));
            Assert.Equal(new[] { "领取首个红包", "累计领取红包50次", "累计抽奖10次" }, Texts(achieve, "TxtName"));

            Wait<PD.Mission_Submit.SubData>(cb => M.MissionSubmit("single", cb, 10));
            M.QueryGlobalMissionCompletion();
            // A "single" submit counts toward the cumulative red-packet achievement but not toward
            // the first-red-packet one.
            Assert.True(Game.Until(() => Texts(achieve, "TxtProgress")[1] == "1/50"));
            Assert.Equal(new[] { "0/1", "1/50", "0/10" }, Texts(achieve, "TxtProgress"));
            var records = Wait<PD.Mission_Query.DataReceive>(cb => M.QueryMissionCompletion(cb)).data.records;
            // Daily progress changes only once the server records are passed to UpdateNetData.
            D.taskData.UpdateNetData(records);
            Assert.Equal(new[] { "1/5", "0/3" }, Texts(daily, "TxtProgress"));
            Game.NoErrors();
        }

        [Fact]
        public void PrizeGroupListsPrizesAndOpensAddress()
        {
            Game.Fresh();
            var prizes = Put<CreditMyPrizeGroup>("CreditMyPrizeGroup");
            prizes.Init();
            Assert.Equal(new[] { "手机", "电视", "金币袋" }, Texts(prizes, "TxtName"));
            Assert.Equal("prize_tv", prizes.m_PrizeItemArray[1].GetComponentInChildren<Image>().sprite.name);
            // Clicking BtnAddress opens the prize address panel.
            Game.Click("BtnAddress");
            Assert.True(Game.IsOpen(CreditUI.CreditPrizeAddressPanel));
            Game.NoErrors();
        }

        [Fact]
        public void PopPrizeCoinSubmitsOnce()
        {
            Game.Fresh();
            var coin = Put<CreditPopPrizeItemBase>("CreditPopPrizeItemBase");
            var verified = On(CreditEventID.OnCreditMissionVerified);
            coin.Show(5);
            Game.Run(1f);
            Assert.Equal("+5", Game.Text("TxtGas"));
            float b = Bal;
            // The second click adds nothing: the balance rises by 5 only once, one daily_popcoin
            // submit is verified and the item ends at zero scale.
            Game.Click("BtnCoin");
            Game.Click("BtnCoin");
            Assert.Equal(b + 5, Bal);
            Assert.Equal("daily_popcoin", ((PD.Mission_Submit.SubData)verified.Single()[0]).record.mission_id);
            Assert.Equal(Vector3.zero, coin.transform.localScale);
            Game.NoErrors();
        }

        [Fact]
        public void RankItemShowsRowOrEmptyText()
        {
            Game.Fresh();
            var item = Put<CreditRankItemBase>("CreditRankItemBase");
            item.SetItem(Panel, 0, new CreditRankPanel.RankData { name = "游客10001", value = "88" });
            // At index 0 no active TxtRank is found and the rank1 sprite is shown, and the 游客
            // prefix of the name is shown as 用户.
            Assert.Equal((null, "用户10001", "88", "rank1"), (Game.Text("TxtRank"), Game.Text("TxtName"), Game.Text("TxtValue"), item.GetComponentInChildren<Image>().sprite.name));
            // A null row at index 4 shows rank "5", the placeholder name, "0" and the rank_bg
            // sprite.
            item.SetItem(Panel, 4, null);
            Assert.Equal(("5", "虚位以待", "0", "rank_bg"), (Game.Text("TxtRank"), Game.Text("TxtName"), Game.Text("TxtValue"), item.GetComponentInChildren<Image>().sprite.name));
            Game.NoErrors();
        }
    }
}
