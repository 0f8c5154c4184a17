using System;
using System.Collections.Generic;
using Ixberex;
using UnityEngine;

namespace SydaTia.Game
{
    /// <summary>
    /// Block-puzzle progress: the round in play (filled cells and score), the best score and the
    /// tool counts.
    /// </summary>
    [Serializable]
    public class CubeModeData
    {
        public int lastScore;
        public int historyScore;
        public int hammerCount = 2;
        public int changeCount = 2;
        public List<GridItemData> lastPlayItems = new List<GridItemData>();

        public void SetLastScore(int score)
        {
            lastScore = score;
            Save();
        }

        public void SetHitoryScore(int score)
        {
            historyScore = score;
            Save();
        }

        public void ClearLastPlayData()
        {
            lastScore = 0;
            lastPlayItems.Clear();
            Save();
        }

        /// <summary>
        /// Sends OnHammerToolCountChange with the new count.
        /// </summary>
        public void OnHammerCountRefresh(int delta)
        {
            hammerCount = Mathf.Max(0, hammerCount + delta);
            Save();
            TSingleton<EventSystem>.S.Send(EventID.OnHammerToolCountChange, hammerCount);
        }

        /// <summary>
        /// Sends OnChangeToolCountChange with the new count.
        /// </summary>
        public void OnChangeCountRefresh(int delta)
        {
            changeCount = Mathf.Max(0, changeCount + delta);
            Save();
            TSingleton<EventSystem>.S.Send(EventID.OnChangeToolCountChange, changeCount);
        }

        /// <summary>
        /// One entry per cell: a cell filled again (as when a saved round is restored) replaces
        /// its entry in place.
        /// </summary>
        public void AddFilledItem(GridItemData item)
        {
            int index = IndexOf(item);
            if (index >= 0)
            {
                lastPlayItems[index] = item;
            }
            else
            {
                lastPlayItems.Add(item);
            }
            Save();
        }

        public void RemoveFilledItem(GridItemData item)
        {
            int index = IndexOf(item);
            if (index >= 0)
            {
                lastPlayItems.RemoveAt(index);
                Save();
            }
        }

        private int IndexOf(GridItemData item)
        {
            return lastPlayItems.FindIndex(x => x.rowIndex == item.rowIndex && x.colIndex == item.colIndex);
        }

        private void Save()
        {
            TSingleton<GameDataMgr>.S.Save(this);
        }
    }
}
