/*
 * Holds the player's coins, diamonds, today's bonus total, the first-bonus flag and the count of
 * login days. Every mutator changes one field and then saves the whole object through GameDataMgr
 * right away. Deltas are added as given, so a negative delta subtracts.
 */
using System;
using Ixberex;

namespace SydaTia.Game
{
    /// <summary>
    /// Player wallet and bonus state. dailyBonusValue is the bonus (yuan) taken today.
    /// </summary>
    [Serializable]
    public class PlayerInfoData
    {
        public double coinNum;
        public int diamondNum;
        public float dailyBonusValue;
        public bool isFirstBonus = true;
        public int loginDayCount;

        public void AddCoinNum(double delta)
        {
            coinNum += delta;
            Save();
        }

        public void AddDiamondNum(int delta)
        {
            diamondNum += delta;
            Save();
        }

        public float GetDailyBonusValue()
        {
            return dailyBonusValue;
        }

        public void AddDailyBonusValue(float delta)
        {
            dailyBonusValue += delta;
            Save();
        }

        public void ResetDailyBonusValue()
        {
            dailyBonusValue = 0;
            Save();
        }

        public void SetFirstBonus(bool value)
        {
            isFirstBonus = value;
            Save();
        }

        /// <summary>
        /// Called once per new day; counts the days played.
        /// </summary>
        public void OnDayRefresh()
        {
            // Each call adds one, so two calls on the same day count as two days.
            loginDayCount++;
            Save();
        }

        private void Save()
        {
            TSingleton<GameDataMgr>.S.Save(this);
        }
    }
}
