/*
 * Computes the amount of a red-packet bonus claim and returns -1 when no claim is allowed.
 * GetBonusValue refuses a claim within m_CDTime seconds of the last recorded claim time, and also
 * when the player's daily bonus total has reached the daily maximum for the current day index.
 * Otherwise it records the claim time and draws a random amount within the day's single-claim
 * range. That amount is limited to the larger of a tenth of what remains today and the single
 * minimum, rounded to two decimals, then capped by a tier chosen from the stored RedPack value.
 * GetBonusValueNoCD runs the same steps without the cooldown check, and every per-day limit comes
 * from the TDRewardTable row that GetDay picks.
 */
using System;
using Ixberex;
using UnityEngine;

namespace SydaTia.Game
{
    public class BonusMgr : TSingleton<BonusMgr>, IMgr
    {
        private bool m_IsInCD;
        private float m_LastGetBonusTime;
        /// <summary>
        /// Cooldown length, compared against differences of Time.time and so measured in seconds;
        /// because m_LastGetBonusTime starts at 0, IsInCD is also true for the first 60 seconds
        /// after startup.
        /// </summary>
        float m_CDTime = 60;

        public void Init()
        {
        }

        public void Update()
        {
        }

        public void SetLastGetBonusTime()
        {
            m_LastGetBonusTime = UnityEngine.Time.time;
        }

        public float GetBonusValue()
        {
            if (IsInCD())
            {
                return -1;
            }
            TSingleton<GameDataMgr>.S.GetPlayerInfoData().isFirstBonus = false;
            if (TSingleton<GameDataMgr>.S.GetPlayerInfoData().isFirstBonus)
            {
                TSingleton<GameDataMgr>.S.GetPlayerInfoData().SetFirstBonus(false);
                SetLastGetBonusTime();
                return 8.8f;
            }
            var dailyMaxRewardValue = GetDailyMaxRewardValue();
            var dailyBonusValue = TSingleton<GameDataMgr>.S.GetPlayerInfoData().GetDailyBonusValue();
            NORNERO.Channel.Utils.Log("红包 dailyMaxRewardValue:"+dailyMaxRewardValue + "___ dailyBonusValue:"+ dailyBonusValue);
            // This refusal returns before SetLastGetBonusTime, so a refused claim does not restart
            // the cooldown.
            if (dailyBonusValue >= dailyMaxRewardValue)
            {
                return -1;
            }
            SetLastGetBonusTime();
            var singleMinRewardValue = GetSingleMinRewardValue();
            var singleMaxRewardValue = GetSingleMaxRewardValue();
            NORNERO.Channel.Utils.Log("红包2 singleMinRewardValue:" + singleMinRewardValue + "___ dailyBonusValue:" + dailyBonusValue);
            float randomMoney = UnityEngine.Random.Range(singleMinRewardValue, singleMaxRewardValue);
            // Example: daily max 10, total so far 4, single range 0.3 to 1.0, random draw 0.777:
            // moreThanDaily = max(0.6, 0.3) = 0.6, the min gives 0.6 and rounding gives 0.60; with
            // a stored RedPack of 5000 the cap below is 0.12, so 0.12 is returned.
            float moreThanDaily = Mathf.Max((dailyMaxRewardValue - dailyBonusValue) / 10, singleMinRewardValue);
            float moneyNum = float.Parse(Mathf.Min(randomMoney, moreThanDaily).ToString("#0.00"));
            // Rounding to two decimals can land just below singleMinRewardValue; this raises the
            // amount back to it.
            if (moneyNum <= singleMinRewardValue)
                moneyNum = singleMinRewardValue;
            NORNERO.Channel.Utils.Log("红包3 num:" + moneyNum + "");
            float maxValue = 10.0f;
            // Tiers are tested from the highest threshold down, so only the first match applies;
            // at or below 4500 the cap stays 10.
            if (PlayerPrefs.GetFloat("RedPack", 0) > 7500)
            {
                maxValue = 0.01f;
            }
            else if (PlayerPrefs.GetFloat("RedPack", 0) > 6000)
            {
                maxValue = 0.02f;
            }
            else if (PlayerPrefs.GetFloat("RedPack", 0) > 4500)
            {
                maxValue = 0.12f;
            }
            return Mathf.Min(moneyNum, maxValue);
        }

        bool IsInCD()
        {
            var interval = UnityEngine.Time.time - m_LastGetBonusTime;
            return interval < m_CDTime;
        }
        public int GetDay()
        { 
            DateTime date = DateTime.Now;
            // The first call ever stores the current time, which makes that moment day 1.
            if (!PlayerPrefs.HasKey("DayLogin"))
            {
                PlayerPrefs.SetString("DayLogin", DateTime.Now.ToString());
            }
            DateTime loginTime = DateTime.Parse(PlayerPrefs.GetString("DayLogin", DateTime.Now.ToString()));
            // TimeSpan.Days truncates, so the index is 1 during the first 24 hours, 2 after that,
            // and it stops at 30; a stored time in the future also yields 1.
            return Mathf.Clamp((date.Subtract(loginTime)).Days + 1, 1, 30);
        }
        private float GetDailyMaxRewardValue()
        {          
            var data=TDRewardTable.GetData(GetDay());
            return data.dailyRewardMax;
        }

        private float GetSingleMaxRewardValue()
        {
            var data = TDRewardTable.GetData(GetDay());
            return data.singleRewardMax;
        }

        private float GetSingleMinRewardValue()
        {
            var data=TDRewardTable.GetData(GetDay());
            return data.singleRewardMin;
        }


        /// <summary>
        /// Unlike GetBonusValue it does not log, but on success it still calls SetLastGetBonusTime,
        /// which starts the cooldown that GetBonusValue checks.
        /// </summary>
        public float GetBonusValueNoCD()
        {
            TSingleton<GameDataMgr>.S.GetPlayerInfoData().isFirstBonus = false;
            if (TSingleton<GameDataMgr>.S.GetPlayerInfoData().isFirstBonus)
            {
                TSingleton<GameDataMgr>.S.GetPlayerInfoData().SetFirstBonus(false);
                SetLastGetBonusTime();
                return 8.8f;
            }
            var dailyMaxRewardValue = GetDailyMaxRewardValue();
            var dailyBonusValue = TSingleton<GameDataMgr>.S.GetPlayerInfoData().GetDailyBonusValue();
            if (dailyBonusValue >= dailyMaxRewardValue)
            {
                return -1;
            }
            SetLastGetBonusTime();
            var singleMinRewardValue = GetSingleMinRewardValue();
            var singleMaxRewardValue = GetSingleMaxRewardValue();
            float randomMoney = UnityEngine.Random.Range(singleMinRewardValue, singleMaxRewardValue);
            float moreThanDaily = Mathf.Max((dailyMaxRewardValue - dailyBonusValue) / 10, singleMinRewardValue);
            float moneyNum = float.Parse(Mathf.Min(randomMoney, moreThanDaily).ToString("#0.00"));
            if (moneyNum <= singleMinRewardValue)
                moneyNum = singleMinRewardValue;
            float maxValue = 10.0f;
            if (PlayerPrefs.GetFloat("RedPack", 0) > 7500)
            {
                maxValue = 0.01f;
            }
            else if (PlayerPrefs.GetFloat("RedPack", 0) > 6000)
            {
                maxValue = 0.02f;
            }
            else if (PlayerPrefs.GetFloat("RedPack", 0) > 4500)
            {
                maxValue = 0.12f;
            }
            return Mathf.Min(moneyNum, maxValue);
        }
    }
}
