using System;
using System.Linq;
using Ixberex;
using SydaTia.Game;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Host = Example.Program;
using Object = UnityEngine.Object;

namespace Tests
{
    /// <summary>
    /// Classic mode: a 10 by 10 tap board of 100 tiles, with columns 0 to 9.
    /// </summary>
    public class ClassicModeTests
    {
        static ClassicModeData Data => GameDataMgr.S.GetClassicModeData();

        static ClassicGridItem[] Tiles() => Object.FindObjectsOfType<ClassicGridItem>();

        /// <summary>
        /// Hint and level-end tiles are scaled up. The 0.01 margin keeps tiles at rest scale from
        /// counting.
        /// </summary>
        static ClassicGridItem[] Pulsing() => Tiles().Where(t => t.transform.localScale.x > 1.01f).ToArray();

        /// <summary>
        /// Single throws when no tile or two tiles hold the cell.
        /// </summary>
        static ClassicGridItem At(int col, int row) => Tiles().Single(t => t.posX == col && t.posY == row);

        /// <summary>The first tile that has (or lacks) a neighbour of its colour.</summary>
        static ClassicGridItem Tile(bool paired)
        {
            var all = Tiles();
            // Returns null when no tile matches, and the level-end loop relies on that.
            return all.FirstOrDefault(a => all.Any(b => b.itemType == a.itemType && Math.Abs(a.posX - b.posX) + Math.Abs(a.posY - b.posY) == 1) == paired);
        }

        static void Tap(ClassicGridItem tile)
        {
            Host.Tap(tile.posX, tile.posY);
            Game.Run(1f);
        }

        /// <summary>
        /// Looks only at the topmost panel, so a button on a panel underneath does not count.
        /// </summary>
        static bool Shown(string button) => Host.Panels().Last().GetComponentsInChildren<Button>().Any(b => b.name == button);

        static void Classic(int level = 1)
        {
            Game.Fresh();
            // Level 1 adds nothing. It is set before entering the mode so the board loads that
            // level.
            Data.AddLevel(level - 1);
            Game.Click("PauseBtn");
            Game.Click("HomeBtn");
            Game.Click("ClassicModeBtn");
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void PauseRestartsResumesGoesHomeAndKeepsSound(bool classic)
        {
            UIID pause = classic ? UIID.ClassicModePausePanel : UIID.PausePanel;
            if (classic)
            {
                Classic();
                Tap(Tile(true));
            }
            else
            {
                Game.Fresh();
                Host.Drag(0, 3, 3);
                Game.Run(2f);
            }
            string score = Game.Text("ScoreText");
            Assert.NotEqual("0", score);
            Game.Click("PauseBtn");
            Assert.True(Game.IsOpen(pause));
            Game.Click("ResumeBtn");
            Assert.False(Game.IsOpen(pause));
            Assert.Equal(score, Game.Text("ScoreText"));

            if (classic)
            {
                ClassicGridItem paired = Tile(true);
                Host.Tap(paired.posX, paired.posY); // restarted while the tiles drop
                Game.Run(0.4f);
            }
            Host.Click("PauseBtn");
            Game.Click("RestartBtn");
            Game.Run(1f);
            // After Restart every tile sits on its cell, even those caught mid-drop by the tap
            // above.
            Assert.All(Tiles(), t => Assert.Equal(new Vector3(t.posX, t.posY, 0), t.transform.position));
            Assert.False(Game.IsOpen(pause));
            Assert.Equal("0", Game.Text("ScoreText"));
            Assert.Equal(classic ? 100 : 0, classic ? Tiles().Length : Game.FilledCells());
            Assert.Equal(0, classic ? GameDataMgr.S.GetClassicModeData().score : GameDataMgr.S.GetCubeModeData().lastScore);

            Game.Click("PauseBtn");
            Game.Click("SoundOnBtn");
            // Turning sound off is saved, and the check after Restart shows the choice survives
            // it.
            Assert.Equal(0, PlayerPrefs.GetInt("AudioMgr_SoundEnable"));
            Assert.True(Shown("SoundOffBtn") && !Shown("SoundOnBtn"));
            Game.Click("HomeBtn");
            Assert.True(Game.IsOpen(UIID.MainGamePanel));
            Assert.False(Game.IsOpen(classic ? UIID.ClassicModeGamePanel : UIID.CubeModeGamePanel));
            Assert.Empty(Tiles());
            Assert.Empty(Object.FindObjectsOfType<CubeGridItem>());

            Game.Restart();
            Game.Click("PauseBtn");
            Assert.True(Shown("SoundOffBtn") && !Shown("SoundOnBtn"));
            Game.Click("SoundOffBtn");
            // One click turns both sound and music back on.
            Assert.True(AudioMgr.S.isSoundEnable && AudioMgr.S.isMusicEnable);
            Assert.True(Shown("SoundOnBtn") && !Shown("SoundOffBtn"));
            Game.NoErrors();
        }

        [Fact]
        public void HomeShowsBalanceAndStartsBothModes()
        {
            Game.Fresh(false);
            PlayerPrefs.SetFloat("RedPack", 1234);
            Game.Restart();
            Game.Click("PauseBtn");
            Game.Click("HomeBtn");
            Assert.Equal("12.34元", Game.Text("BonusValueText"));
            DataClassHandler<CreditLocalData>.data.SetPtCount((BigInteger)100);
            // The label adds the points to the stored total: 1234 + 100 = 1334, shown as 13.34元
            // without reopening the screen.
            Assert.Equal("13.34元", Game.Text("BonusValueText"));

            Game.Click("ClassicModeBtn");
            Assert.True(Game.IsOpen(UIID.ClassicModeGamePanel));
            Assert.False(Game.IsOpen(UIID.MainGamePanel));
            Assert.Equal(100, Tiles().Length);
            Assert.Equal("1", Game.Text("LevelText"));
            // The targets seen here fit 1000 + 2000 × (level − 1): level 2 needs 3000 and level 5
            // needs 9000.
            Assert.Equal("1000", Game.Text("TargetScoreText"));

            Game.Click("PauseBtn");
            Game.Click("HomeBtn");
            Game.Click("CubeModeBtn");
            Game.Run(1f);
            Assert.True(Game.IsOpen(UIID.CubeModeGamePanel));
            Assert.False(Game.IsOpen(UIID.MainGamePanel));
            Assert.Empty(Tiles());
            // The cube board is 8 by 8.
            Assert.Equal(64, Object.FindObjectsOfType<CubeGridItem>().Length);
            Game.NoErrors();
        }

        [Fact]
        public void TouchOverAnOpenPanelReachesThePanelNotTheBoardBehindIt()
        {
            Classic();
            ClassicGridItem tile = Tile(true);
            Game.Click("PauseBtn");
            // While paused, the tap reaches the pause panel and the board is untouched.
            Tap(tile);
            Assert.Equal((100, 0), (Tiles().Length, Data.score));
            Game.Click("ResumeBtn");
            Tap(tile);
            Assert.True(Tiles().Length < 100 && Data.score > 0);

            Game.Click("PauseBtn");
            Game.Click("HomeBtn");
            Game.Click("CubeModeBtn");
            Game.Click("PauseBtn");
            Host.Drag(0, 3, 3);
            Assert.Equal(0, Game.FilledCells());
            Game.Click("ResumeBtn");
            Host.Drag(0, 3, 3);
            Assert.True(Game.FilledCells() > 0);
            Game.NoErrors();
        }

        [Fact]
        public void TapClearsGroupWithRisingPointsDropsTilesAndHintsAfterIdle()
        {
            Classic();
            ClassicGridItem above = At(1, 2), fell = At(2, 1);
            Vector3 bottom = At(1, 0).transform.position;
            // A tile with no same-coloured neighbour is not cleared.
            Tap(At(0, 0));
            Assert.Equal(100, Tiles().Length);
            Assert.Equal("0", Game.Text("ScoreText"));
            // No Run here, so the next tap arrives while this clear is still under way.
            Host.Tap(1, 0);
            Tap(At(3, 0)); // a second group tapped while the first clears is not taken
            Assert.Equal(97, Tiles().Length);
            Assert.Equal("45", Game.Text("ScoreText"));
            Assert.Equal(45, Data.score);
            // The group was (1,0), (1,1) and (2,0). The tile at (1,2) falls two rows and the one
            // at (2,1) falls one, each by the number cleared below it.
            Assert.Equal((1, 0), (above.posX, above.posY));
            Assert.Equal(bottom, above.transform.position);
            Assert.Equal((2, 0), (fell.posX, fell.posY));

            // 3.8 s of idling is not yet enough for a hint.
            Game.Run(3.8f);
            Assert.Empty(Pulsing());
            Assert.True(Game.Until(() => Pulsing().Length > 0));
            var hint = Pulsing();
            Assert.True(hint.Length >= 2 && hint.All(t => t.itemType == hint[0].itemType));

            Tap(Tile(true));
            Game.Click("RefreshItemBtn"); // the hint then shows a group of the new colours
            Assert.True(Game.Until(() => Pulsing().Length > 0));
            hint = Pulsing();
            Assert.True(hint.Length >= 2 && hint.All(t => t.itemType == hint[0].itemType));
            Game.NoErrors();
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void LevelEndsWhenNoGroupLeftInSuccessOrFailure(bool success)
        {
            Classic(success ? 1 : 5);
            // Taps a group whenever one shows, until the level-end pulse runs over the tiles left.
            for (int i = 0; i < 900 && Pulsing().Length == 0; i++)
            {
                ClassicGridItem p = Tile(true);
                if (p != null)
                {
                    Host.Tap(p.posX, p.posY);
                }
                Game.Run(0.1f);
            }
            var left = Tiles();
            Assert.All(left, t => Assert.Equal(new Vector3(t.posX, t.posY, 0), t.transform.position));
            for (int col = 0; col < 10; col++)
            {
                int n = left.Count(t => t.posX == col);
                // Leftover tiles rest on the floor: a column of n tiles fills rows 0 to n-1. Empty
                // columns come only after the filled ones, so columns close up to the left.
                Assert.All(left.Where(t => t.posX == col), t => Assert.True(t.posY < n));
                Assert.True(n > 0 || !left.Any(t => t.posX > col));
            }
            int score = Data.score;
            // The level-end clears the tiles left over this time. With 12 tiles that is 1.5 + 1.2
            // = 2.7 s.
            Game.Run(1.5f + left.Length * 0.1f);
            Assert.Empty(Tiles());
            Assert.True(Game.IsOpen(success ? UIID.ClassicModeSuccessPanel : UIID.ClassicModeFailPanel));
            Assert.Equal(score.ToString(), Game.Text(success ? "ScoreText" : "ScoreValueText"));
            // Success moves to level 2, while failure stays on level 5.
            Assert.Equal(success ? 2 : 5, Data.level);
            Game.Click(success ? "NextLevelBtn" : "RestartBtn");
            Assert.False(Game.IsOpen(success ? UIID.ClassicModeSuccessPanel : UIID.ClassicModeFailPanel));
            Assert.Equal(100, Tiles().Length);
            Assert.Equal(success ? "2" : "5", Game.Text("LevelText"));
            Assert.Equal(success ? "3000" : "9000", Game.Text("TargetScoreText"));
            if (success)
            {
                Assert.True(Game.IsOpen(UIID.ModeLevelCompletePanel)); // the next level's red pack offer, over the board
                Game.Click("CloseBtn");
            }
            Tap(Tile(true));
            Assert.True(Tiles().Length < 100);
            Game.NoErrors();
        }
        [Fact]
        public void BoostersRecolourClearOneTileRecolourChosenTileAndAdGrantsOne()
        {
            Classic();
            // Keyed by tile component, since a recolour keeps the same objects.
            var before = Tiles().ToDictionary(t => t, t => t.itemType);
            Game.Click("RefreshItemBtn");
            Assert.Equal("1", Game.Text("RefreshPropText"));
            Assert.Equal(100, Tiles().Length);
            Assert.Contains(Tiles(), t => t.itemType != before[t]);
            Assert.All(Tiles(), t => Assert.InRange((int)t.itemType, 1, 5));

            Game.Click("ClickClearItemBtn");
            Assert.Equal("1", Game.Text("ClickClearPropText"));
            // The clear booster takes a single unpaired tile and scores 5.
            Tap(Tile(false));
            Assert.Equal(99, Tiles().Length);
            Assert.Equal("5", Game.Text("ScoreText"));
            // Without the booster, an unpaired tile still cannot be cleared.
            Tap(Tile(false));
            Assert.Equal(99, Tiles().Length);

            ClassicGridItem tile = Tile(false);
            GridItemType old = tile.itemType;
            Game.Click("ClickChangeColorBtn");
            Assert.Equal("1", Game.Text("ClickChangeText"));
            Tap(tile);
            Assert.True(Shown("ColorBtn0"));
            Game.Click("CloseBtn");
            Assert.False(Shown("ColorBtn0"));
            // Closing the picker leaves the colour as it was, and the next tap opens no picker.
            Assert.Equal(old, tile.itemType);
            Tap(tile);
            Assert.False(Shown("ColorBtn0"));
            Game.Click("ClickChangeColorBtn");
            Tap(tile);
            Game.Click("ColorBtn0");
            Assert.False(Shown("ColorBtn0"));
            // The first button is Yellow, or Red when the tile is already Yellow, so the current
            // colour is never offered.
            Assert.Equal(old == GridItemType.Yellow ? GridItemType.Red : GridItemType.Yellow, tile.itemType);
            Assert.Equal(99, Tiles().Length);
            // The sprite changes along with the colour.
            Assert.Equal(Tiles().First(t => t != tile && t.itemType == tile.itemType).GetComponent<SpriteRenderer>().sprite.name, tile.GetComponent<SpriteRenderer>().sprite.name);

            Data.AddRefreshPropCount(-9);
            Data.AddClickClearPropCount(-9);
            Game.Click("RefreshItemBtn");
            Game.Click("CloseBtn");
            Assert.False(Game.IsOpen(UIID.ClassicModeGetPropPanel));
            Assert.Equal(0, Data.refreshPropCount);
            // Each booster at zero opens the get-prop panel, and watching its ad grants exactly
            // one.
            foreach (var (button, text) in new[] { ("RefreshItemBtn", "RefreshPropText"), ("ClickClearItemBtn", "ClickClearPropText"), ("ClickChangeColorBtn", "ClickChangeText") })
            {
                Game.Click(button);
                Assert.True(Game.IsOpen(UIID.ClassicModeGetPropPanel));
                Game.Click("AdBtn");
                Game.Run(1f);
                Assert.False(Game.IsOpen(UIID.ClassicModeGetPropPanel));
                Assert.Equal("1", Game.Text(text));
            }
            Assert.Equal((1, 1, 1), (Data.refreshPropCount, Data.clickClearPropCount, Data.clickToChangePropCount));
            Game.NoErrors();
        }
    }
}
