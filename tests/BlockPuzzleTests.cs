/*
 * xUnit tests that play the block puzzle through the Game and Host helpers: the tests start
 * rounds, drag numbered pieces onto board cells and run time forward, then check filled cells,
 * texts, open panels and how many cells each piece view shows. Saved stores a round's cells and
 * score before a seeded restart, so that the continue panel appears.
 */
using System.Linq;
using Ixberex;
using SydaTia.Game;
using UnityEngine;
using Xunit;
using Host = Example.Program;

namespace Tests
{
    public class BlockPuzzleTests
    {
        /// <summary>
        /// Drop's piece number indexes this array.
        /// </summary>
        static CubeItemView[] Views => CubeItemRoot.S.CubeItemViews;

        /// <summary>
        /// Counts a view's enabled cell sprites: 0 once its piece is placed, otherwise the piece's
        /// size.
        /// </summary>
        static int Shown(CubeItemView v) => v.GridItems.Cast<CubeGridItemView>().Count(c => c.Sprite.enabled);

        // A saved round with those cells filled; the next start (seeded) shows the continue panel.
        static void Saved(int score, int seed, params (int r, int c)[] cells)
        {
            Game.Fresh(false);
            CubeModeData d = GameDataMgr.S.GetCubeModeData();
            // Every cell is stored filled and Red, as the resume test checks at (6, 0).
            d.lastPlayItems.AddRange(cells.Select(x => new GridItemData { rowIndex = x.r, colIndex = x.c, color = GridItemType.Red, filled = true }));
            d.SetLastScore(score);
            Game.Restart(seed: seed);
        }

        static void Drop(int piece, int row, int col)
        {
            Host.Drag(piece, row, col);
            // Runs half a second so that the asserts see the drop's result.
            Game.Run(0.5f);
        }

        [Fact]
        public void DropFillsAndScoresMisdropReturnsPieceThreeDropsDealAgainBestKept()
        {
            Game.Fresh(seed: 1); // pieces: 1x1, 1x4 upright, 1x2 flat
            CubeItemView flat = Views[2];
            Vector3 home = flat.transform.position;

            // The upright 1x4 at (0, 0) fills rows 0 to 3 of column 0: 4 cells and 4 points.
            Drop(1, 0, 0);
            Assert.Equal(4, Game.FilledCells());
            Assert.True(Host.BoardCell(3, 0).IsFilled());
            Assert.Equal("4", Game.Text("ScoreText"));
            Assert.Equal(0, Shown(Views[1]));

            foreach (var (r, c) in new[] { (1, 0), (0, 7) }) // on filled cells, off the board
            {
                Drop(2, r, c);
                Assert.Equal(4, Game.FilledCells());
                // A refused drop sends the piece back home, still unplaced.
                Assert.True(flat.transform.position == home);
                Assert.Equal(2, Shown(flat));
            }

            Drop(2, 7, 6);
            Assert.Equal(0, Shown(Views[1]) + Shown(flat));
            // Third drop: 4 + 2 + 1 = 7 cells and 7 points; every view is dealt again and the
            // best-score text follows the score.
            Drop(0, 5, 5);
            Assert.Equal(7, Game.FilledCells());
            Assert.Equal("7", Game.Text("ScoreText"));
            Assert.All(Views, v => Assert.NotEqual(0, Shown(v)));
            Assert.Equal("历史最高：7", Game.Text("HistoryScoreText"));
            Game.NoErrors();

            Game.Restart();
            Assert.Equal("历史最高：7", Game.Text("HistoryScoreText"));
            Game.NoErrors();
        }

        [Fact]
        public void CompletedRowAndColumnClearAndScoreTheirLength()
        {
            // 15 cells: row 0 and column 0 without their shared corner, plus (5, 5). The 1x1 at
            // the corner then clears 16 cells, scoring 10 + 1 + 8 + 8 = 27.
            Saved(10, 1, Enumerable.Range(1, 7).SelectMany(i => new[] { (0, i), (i, 0) }).Append((5, 5)).ToArray());
            Game.Click("ResumeBtn");
            Assert.Equal(15, Game.FilledCells());

            Drop(0, 0, 0); // the 1x1 completes row 0 and column 0
            Assert.Equal(1, Game.FilledCells());
            Assert.True(Host.BoardCell(5, 5).IsFilled());
            Assert.Equal("27", Game.Text("ScoreText"));
            Game.NoErrors();
        }

        [Fact]
        public void SavedRoundOffersContinueResumeRestoresRestartClears()
        {
            Saved(30, 1, (7, 0), (7, 1), (6, 0));
            Assert.True(Game.IsOpen(UIID.ContinueGamePanel));
            Assert.Equal("上次游戏获得了30分，是否继续？", Game.Text("ContinueText"));
            Assert.Equal(0, Game.FilledCells());

            Game.Click("ResumeBtn");
            Assert.False(Game.IsOpen(UIID.ContinueGamePanel));
            Assert.Equal(3, Game.FilledCells());
            Assert.Equal(GridItemType.Red, Host.BoardCell(6, 0).ItemData.color);
            Assert.Equal("30", Game.Text("ScoreText"));
            Assert.All(Views, v => Assert.NotEqual(0, Shown(v)));

            // Continue is offered again; RestartBtn empties the board, and the next start offers
            // nothing.
            Game.Restart();
            Game.Click("RestartBtn");
            Assert.False(Game.IsOpen(UIID.ContinueGamePanel));
            Assert.Equal(0, Game.FilledCells());
            Assert.Equal("0", Game.Text("ScoreText"));
            Assert.All(Views, v => Assert.NotEqual(0, Shown(v)));
            Game.NoErrors();

            Game.Restart();
            Assert.False(Game.IsOpen(UIID.ContinueGamePanel));
            Assert.Equal(0, Game.FilledCells());
            Game.NoErrors();
        }

        [Fact]
        public void CreditAndScoreEventsReachOnlyTheirTexts()
        {
            Game.Fresh();
            // Setting the score raises no event, so ScoreText shows 0 until the event below is
            // sent.
            CubeGameProgressMgr.S.Score = 50; // set as ResumeBtn sets it, before its event
            DataClassHandler<CreditLocalData>.data.SetPtCount((BigInteger)250);
            string money = PlayerPrefs.GetFloat("RedPack") / 100 + "元";
            Assert.Equal(money, Game.Text("MoneyText"));
            Assert.Equal("0", Game.Text("ScoreText"));

            // MoneyText must keep its amount while the score event updates ScoreText.
            PlayerPrefs.SetFloat("RedPack", 90000); // a balance change with no credit event
            EventSystem.S.Send(EventID.OnAddCubeModeScore);
            Assert.Equal("50", Game.Text("ScoreText"));
            Assert.Equal(money, Game.Text("MoneyText"));
            Game.NoErrors();
        }

        [Fact]
        public void AnimPanelClosesAfterHideRunsHideCompleteAndReopenCancelsHide()
        {
            Saved(5, 1, Enumerable.Range(0, 64).Select(i => (i / 8, i % 8)).ToArray()); // full board: every piece stuck
            Game.Click("ResumeBtn");
            // A full board with both counts at zero leaves no move.
            GameDataMgr.S.GetCubeModeData().hammerCount = 0;
            GameDataMgr.S.GetCubeModeData().changeCount = 0;
            UIMgr.S.OpenPanel(UIID.CubeModeToolPanel, 0);
            Game.Run(0.5f);

            // Reopening right after the close must cancel its hide, so no game-over panel follows.
            Host.Click("CloseBtn");
            UIMgr.S.OpenPanel(UIID.CubeModeToolPanel, 0);
            Game.Run(0.5f);
            Assert.True(Game.IsOpen(UIID.CubeModeToolPanel));
            Assert.False(Game.IsOpen(UIID.GameOverPanel));

            UIMgr.S.OpenPanel(UIID.CubeModeGamePanel);
            Assert.Equal(new[] { "CubeModeToolPanel", "CubeModeGamePanel" }, Host.Panels().Select(p => p.name));

            Host.Click("CloseBtn");
            // The hide ends 0.1 to 0.3 seconds after the click.
            Game.Run(0.1f);
            Assert.True(Game.IsOpen(UIID.CubeModeToolPanel));
            Game.Run(0.2f);
            Assert.False(Game.IsOpen(UIID.CubeModeToolPanel));
            Assert.True(Game.IsOpen(UIID.CubeModeRevivePanel)); // the hide's end re-checked the stuck board
            Game.NoErrors();
        }

        [Fact]
        public void DealsSmallPiecesEarlyAndLargerOnesOnceBestScoreGrows()
        {
            Game.Fresh(seed: 6);
            // Seed 6 with no best score deals only pieces of 1 to 4 cells.
            Assert.All(Views, v => Assert.InRange(Shown(v), 1, 4));

            Game.Fresh(false);
            GameDataMgr.S.GetCubeModeData().SetHitoryScore(1000);
            Game.Restart(seed: 6);
            // A best score of 1000 makes the same seed deal a 9-cell piece.
            Assert.Contains(Views, v => Shown(v) == 9);
            Game.NoErrors();
        }
    }
}
