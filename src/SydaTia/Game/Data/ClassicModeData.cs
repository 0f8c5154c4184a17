using System;
using Ixberex;
using UnityEngine;

namespace SydaTia.Game
{
    /// <summary>
    /// Tap-to-clear progress: the score adds up over the levels of one game. isNewGame is true
    /// until the first score of a game.
    /// </summary>
    [Serializable]
    public class ClassicModeData
    {
        public int score;
        public int level = 1;
        public bool isNewGame = true;
        public int refreshPropCount = 2;
        public int clickClearPropCount = 2;
        public int clickToChangePropCount = 2;

        public void AddScore(int delta)
        {
            score += delta;
            isNewGame = false;
            Save();
        }

        public void AddLevel(int delta)
        {
            level += delta;
            Save();
        }

        public void AddRefreshPropCount(int delta)
        {
            refreshPropCount = Mathf.Max(0, refreshPropCount + delta);
            Save();
        }

        public void AddClickClearPropCount(int delta)
        {
            clickClearPropCount = Mathf.Max(0, clickClearPropCount + delta);
            Save();
        }

        public void AddClickToChangePropCount(int delta)
        {
            clickToChangePropCount = Mathf.Max(0, clickToChangePropCount + delta);
            Save();
        }

        /// <summary>
        /// A new game: score 0 at level 1; boosters are kept.
        /// </summary>
        public void Reset()
        {
            score = 0;
            level = 1;
            isNewGame = true;
            Save();
        }

        private void Save()
        {
            TSingleton<GameDataMgr>.S.Save(this);
        }
    }
}
