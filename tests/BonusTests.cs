using System;
using System.Linq;
using Ixberex;
using SydaTia.Game;
using StubsAndroid;
using UnityEngine;
using Xunit;
using Host = Example.Program;
using Object = UnityEngine.Object;

namespace Tests
{
    /// <summary>
    /// Bonus flow from the board to the balance. "RedPack" holds the balance in hundredths of a
    /// yuan: a stored 1234 shows as 12.34元.
    /// </summary>
    public class BonusTests
    {
        static PlayerInfoData Player => GameDataMgr.S.GetPlayerInfoData();

        /// <summary>
        /// Hundredths of a yuan, so a 0.5 to 3 yuan bonus lands between 50 and 300.
        /// </summary>
        static float Balance => PlayerPrefs.GetFloat("RedPack", 0f);

        // Past the bonus cooldown, which counts from game start.
        static void PastCooldown() => EngineLoop.Step(60f);

        // Taps a tile that has a neighbour of its colour; the score shows the clear.
        static void TapGroup()
        {
            var tiles = Object.FindObjectsOfType<ClassicGridItem>();
            // Only the four orthogonal neighbours count, since the distance must be exactly 1.
            // First throws when the board has no group, so callers need a board that still has
            // one.
            var t = tiles.First(a => tiles.Any(b => b.itemType == a.itemType && Math.Abs(a.posX - b.posX) + Math.Abs(a.posY - b.posY) == 1));
            string score = Game.Text("ScoreText");
            Host.Tap(t.posX, t.posY);
            // A clear only shows in the score after the frames have run.
            Game.Run(1f);
            Assert.NotEqual(score, Game.Text("ScoreText"));
        }

        [Fact]
        public void BlockClearOffersRedPackWhoseAdCreditsTheBalance()
        {
            // The row is written to cube data before Restart, so the board loads with it already
            // filled.
            Game.Fresh(false);
            // Fills columns 1 to 7 of the 8-wide board and leaves only column 0 of row 0 empty.
            for (int c = 1; c < 8; c++)
            {
                GameDataMgr.S.GetCubeModeData().AddFilledItem(new GridItemData { rowIndex = 0, colIndex = c, filled = true, color = GridItemType.Red });
            }
            Game.Restart();
            // Past the cooldown first, so the offer after the clear is not held back by it.
            PastCooldown();
            Host.Drag(0, 0, 0); // seed 1 deals a single cell first: it completes row 0
            Game.Run(1f);
            Assert.True(Game.IsOpen(UIID.RedPackResultPanel));

            Game.Click("OpenBtn");
            Assert.False(Game.IsOpen(UIID.RedPackResultPanel));
            Assert.InRange(Balance, 50f, 300f); // a day-1 bonus: 0.5 to 3 yuan
            // The label is the stored balance over 100, so a stored 150 must read exactly "1.5元".
            Assert.Equal(Balance / 100 + "元", Game.Text("MoneyText"));
            Game.NoErrors();
        }

        [Fact]
        public void TapClearOffersCheckCardAndClosingCountsDownTheSkips()
        {
            Game.Fresh();
            Game.Click("PauseBtn");
            Game.Click("HomeBtn");
            Game.Click("ClassicModeBtn");
            PastCooldown();
            TapGroup();
            Assert.True(Game.IsOpen(UIID.ClassicModeCheckCard));
            Game.Click("CloseBtn");
            Assert.False(Game.IsOpen(UIID.ClassicModeCheckCard));
            // The count starts from 3 when unset, and each close without an ad takes one off.
            Assert.Equal(2, PlayerPrefs.GetInt("RedPackSkipAd", 3));

            TapGroup(); // within the cooldown: no card
            Assert.False(Game.IsOpen(UIID.ClassicModeCheckCard));
            // Opening the card directly skips the cooldown. Further closes stop at 0 and never go
            // below.
            foreach (int left in new[] { 1, 0, 0 })
            {
                UIMgr.S.OpenPanel(UIID.ClassicModeCheckCard, 1f);
                Game.Click("CloseBtn");
                Assert.Equal(left, PlayerPrefs.GetInt("RedPackSkipAd", 3));
            }

            PlayerPrefs.SetFloat("RedPack", 8600f);
            // Cleared so the assertion below sees only the tip from this click.
            ChannelClientStub.Tips.Clear();
            UIMgr.S.OpenPanel(UIID.ClassicModeCheckCard, 1f);
            Game.Click("OpenBtn");
            Assert.Equal(new[] { "暂无广告" }, ChannelClientStub.Tips);
            // The tip is the only effect: the card stays open, and the balance is still 8600
            // afterwards.
            Assert.True(Game.IsOpen(UIID.ClassicModeCheckCard));
            Game.Click("CloseBtn");
            // Past the cooldown again, so a missing card can come only from the stored-total
            // ceiling.
            PastCooldown();
            TapGroup(); // the stored total is over 8500: no card
            Assert.False(Game.IsOpen(UIID.ClassicModeCheckCard));
            Assert.Equal(8600f, Balance);
            Game.NoErrors();
        }

        [Fact]
        public void BonusRulesCooldownDailyCapAndStoredTotalCeilings()
        {
            Game.Fresh();
            BonusMgr b = BonusMgr.S;
            Assert.Equal(-1f, b.GetBonusValue());
            PastCooldown();
            Assert.InRange(b.GetBonusValue(), 0.5f, 3f); // the first bonus is an ordinary roll, not 8.8
            // A successful roll restarts the cooldown, so the very next call gets -1 again.
            Assert.Equal(-1f, b.GetBonusValue());
            Assert.InRange(b.GetBonusValueNoCD(), 0.5f, 3f);

            Player.AddDailyBonusValue(20f); // a tenth of the 10 left
            Assert.InRange(b.GetBonusValueNoCD(), 0.5f, 1f);
            // The day's total reaches 30 here, and both calls then give -1 whatever the cooldown.
            Player.AddDailyBonusValue(10f);
            PastCooldown();
            Assert.Equal(-1f, b.GetBonusValue());
            Assert.Equal(-1f, b.GetBonusValueNoCD());

            // With the daily cap cleared, only the stored total limits the bonus from here on.
            Player.ResetDailyBonusValue();
            PlayerPrefs.SetFloat("RedPack", 4500f);
            Assert.True(b.GetBonusValueNoCD() >= 0.5f);
            // These are fixed ceilings, not rolls. Each bound falls in the lower band: 6000 still
            // gives 0.12, and 6001 gives 0.02.
            foreach ((float total, float ceiling) in new[] { (4501f, 0.12f), (6000f, 0.12f), (6001f, 0.02f), (7500f, 0.02f), (7501f, 0.01f) })
            {
                PlayerPrefs.SetFloat("RedPack", total);
                Assert.Equal(ceiling, b.GetBonusValueNoCD());
            }
            Game.NoErrors();
        }

        [Fact]
        public void HomeClaimShowsBonusMgrAmountClosableAfterThreeSecondsAndCountsTowardTheDay()
        {
            Game.Fresh();
            PastCooldown();
            Game.Click("PauseBtn");
            Game.Click("HomeBtn");
            Game.Click("ClaimBtn");
            float bonus = Player.GetDailyBonusValue();
            Assert.InRange(bonus, 0.5f, 3f); // a day-1 roll
            Assert.Equal(bonus + "元", Game.Text("TxtBonusValue"));
            Assert.Equal("3", Game.Text("TxtBtnClose"));
            // A click during the countdown leaves the panel open.
            Game.Click("BtnClose");
            Assert.True(Game.IsOpen(UIID.GetBonusPanel));
            Game.Run(2.1f);
            Assert.Equal("X", Game.Text("TxtBtnClose"));
            Game.Click("BtnClose");
            Assert.False(Game.IsOpen(UIID.GetBonusPanel));

            Game.Click("ClaimBtn"); // in the cooldown BonusMgr answers -1: the panel's floor
            Assert.Equal("0.01元", Game.Text("TxtBonusValue"));
            // Compared to 4 decimals, since the day's total is a float sum.
            Assert.Equal(bonus + 0.01f, Player.GetDailyBonusValue(), 4);
            Game.NoErrors();
        }

        [Fact]
        public void NewDayResetsDailyBonusAndSendsOnDayRefresh()
        {
            Game.Fresh();
            Player.AddDailyBonusValue(1.5f);
            // Stays -1 unless OnDayRefresh is sent.
            float seen = -1;
            Action start = () =>
            {
                Game.Restart(false);
                // Registered before GameInit is created, so an event sent during start-up is
                // caught. Reading 1.5 in it shows the event goes out before the daily value is
                // reset.
                EventSystem.S.Register(EventID.OnDayRefresh, (k, p) => seen = Player.GetDailyBonusValue());
                new GameObject("GameInit").AddComponent<GameInit>();
                Game.Run(1f);
            };
            start(); // the same day
            Assert.Equal(-1f, seen);
            Assert.Equal(1.5f, Player.GetDailyBonusValue());
            Assert.Equal(1, Player.loginDayCount);

            // Stores a day other than today. DayOfYear % 365 + 1 turns day 100 into 101 and day
            // 365 into 1.
            PlayerPrefs.SetInt("DailyRefresh_LastDayKey", DateTime.Today.DayOfYear % 365 + 1);
            start();
            Assert.Equal(1.5f, seen);
            Assert.Equal(0f, Player.GetDailyBonusValue());
            Assert.Equal(2, Player.loginDayCount);
            // The refresh writes today's day back, so a second start on the same day sends
            // nothing.
            Assert.Equal(DateTime.Today.DayOfYear, PlayerPrefs.GetInt("DailyRefresh_LastDayKey", -1));
            Game.NoErrors();
        }

        [Fact]
        public void WithdrawScreenBindsTipsAndPaysOut()
        {
            Game.Fresh();
            ChannelClientStub.Tips.Clear();
            Game.Click("ClaimBtn");
            Assert.True(Game.IsOpen(UIID.MoneyDetailPanel));
            Assert.Equal("0", Game.Text("TxtTokens"));
            Assert.Equal("0.3元", Game.Text("TxtCash"));
            Game.Click("BtnWithdraw");
            Game.Click("BtnBind");
            Assert.Equal(WeChatClientStub.Nickname, Game.Text("TxtWechat"));
            DataClassHandler<CreditLocalData>.data.SetPtCount((BigInteger)29);
            Game.Click("BtnWithdraw");
            // The first tip comes from the withdraw before binding, the second from having too
            // little.
            Assert.Equal(new[] { "请先绑定微信", "额度不足，无法提现" }, ChannelClientStub.Tips);
            Assert.False(Game.IsOpen(CreditUI.CreditWithdrawCommitPanel));

            DataClassHandler<CreditLocalData>.data.SetPtCount((BigInteger)131);
            Assert.Equal("1.6", Game.Text("TxtTokens"));
            Game.Click("BtnWithdraw");
            Assert.True(Game.IsOpen(CreditUI.CreditWithdrawCommitPanel));
            Assert.Equal((0, 30f), (AdsManager.RedPackItemID, AdsManager.RedPackNum));
            Assert.Equal("0.3元", Game.Text("TxtCash"));
            Game.Click("BtnConfirm");
            Assert.False(Game.IsOpen(CreditUI.CreditWithdrawCommitPanel));
            Assert.Equal(130f, Balance);
            Assert.Equal("1.3", Game.Text("TxtTokens"));
            // Written once item 0 is paid. A second withdraw of item 0 then gets the
            // already-claimed tip.
            Assert.Equal(0, PlayerPrefs.GetInt("RedPackItem0", -1));
            Game.Click("BtnWithdraw");
            Assert.Equal("你已经领取过了", ChannelClientStub.Tips[^1]);
            Assert.Equal("1元", Game.Text("TxtCash"));
            Game.Click("Item1");
            Game.Click("BtnWithdraw");
            Assert.Equal("提现超额", ChannelClientStub.Tips[^1]);
            Assert.Equal((1, 100f), (AdsManager.RedPackItemID, AdsManager.RedPackNum));
            Assert.True(Game.IsOpen(CreditUI.CreditWithdrawCommitPanel));
            Assert.Equal("1元", Game.Text("TxtCash"));
            Game.Click("BtnBack");
            Game.NoErrors();
        }
    }
}
