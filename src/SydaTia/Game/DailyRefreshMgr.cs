/*
 * Detects a change of calendar day and runs the daily resets. Init loads the last seen day from
 * PlayerPrefs and checks at once, then the Timer repeats the check. When the day changes, the new
 * day is saved, player data is refreshed, OnDayRefresh is sent and the daily bonus total is reset.
 */
using System;
using Ixberex;
using UnityEngine;

namespace SydaTia.Game
{
    public class DailyRefreshMgr : TSingleton<DailyRefreshMgr>
    {
        string m_LastDayKey = "DailyRefresh_LastDayKey";

        int m_LastDay = -1;

        public void Init()
        {
            Load();
            StartDateChecker();
        }

        public void Update()
        {

        }

        void Load()
        {
            m_LastDay = PlayerPrefs.GetInt(m_LastDayKey, -1);
        }

        void Save()
        {
            PlayerPrefs.SetInt(m_LastDayKey, m_LastDay);
        }


        //每日检测
        void StartDateChecker()
        {
            OnPassDayEvent(0);
            TMonoSingleton<Timer>.S.Post2Really(OnPassDayEvent, 10, -1);
        }

        void OnPassDayEvent(int count)
        {
            // Only DayOfYear is compared, so the same date a year later counts as the same day.
            var day = System.DateTime.Today.DayOfYear;
            if (m_LastDay != day)
            {
                m_LastDay = day;
                Save();
                TSingleton<GameDataMgr>.S.GetPlayerInfoData().OnDayRefresh();
                TSingleton<EventSystem>.S.Send(EventID.OnDayRefresh);
                TSingleton<GameDataMgr>.S.GetPlayerInfoData().ResetDailyBonusValue();
            }
        }
    }
}
