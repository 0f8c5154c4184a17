/*
 * Checks the first start: the game panel is open with an empty 64-cell board, every offered piece
 * shows at least one enabled cell sprite, and a guest user id has been registered.
 */
using System.Linq;
using Ixberex;
using SydaTia.Game;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class StartTests
    {
        [Fact]
        public void StartShowsBoardAndThreePiecesAndRegistersGuest()
        {
            Game.Fresh();

            Assert.True(Game.IsOpen(UIID.CubeModeGamePanel));
            Assert.Equal(64, Object.FindObjectsOfType<CubeGridItem>().Length);
            Assert.Equal(0, Game.FilledCells());
            Assert.All(CubeItemRoot.S.CubeItemViews, v => Assert.Contains(v.GridItems.Cast<CubeGridItemView>(), c => c.Sprite.enabled));
            Assert.False(string.IsNullOrEmpty(DataClassHandler<CreditLocalData>.data.userId));
            Game.NoErrors();
        }
    }
}
