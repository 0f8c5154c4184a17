using System;
using Ixberex;
using UnityEngine;

namespace SydaTia.Game
{
    /// <summary>
    /// Holds one instance of each game data class. Each is read from PlayerPrefs (JSON under
    /// "GameData_" + class name) at first use and written back by the data class after each change.
    /// </summary>
    public class GameDataMgr : TSingleton<GameDataMgr>
    {
        private const string KEY_PREFIX = "GameData_";

        private ClassicModeData m_ClassicModeData;
        private CubeModeData m_CubeModeData;
        private PlayerInfoData m_PlayerInfoData;
        private MainTaskData m_MainTaskData;

        public ClassicModeData GetClassicModeData()
        {
            if (m_ClassicModeData == null)
            {
                m_ClassicModeData = Load<ClassicModeData>();
            }
            return m_ClassicModeData;
        }

        public CubeModeData GetCubeModeData()
        {
            if (m_CubeModeData == null)
            {
                m_CubeModeData = Load<CubeModeData>();
            }
            return m_CubeModeData;
        }

        public PlayerInfoData GetPlayerInfoData()
        {
            if (m_PlayerInfoData == null)
            {
                m_PlayerInfoData = Load<PlayerInfoData>();
            }
            return m_PlayerInfoData;
        }

        public MainTaskData GetMainTaskData()
        {
            if (m_MainTaskData == null)
            {
                m_MainTaskData = Load<MainTaskData>();
            }
            return m_MainTaskData;
        }

        public void Save(object data)
        {
            PlayerPrefs.SetString(KEY_PREFIX + data.GetType().Name, JsonUtility.ToJson(data));
        }

        private T Load<T>() where T : class, new()
        {
            T data = null;
            string json = PlayerPrefs.GetString(KEY_PREFIX + typeof(T).Name, "");
            if (!string.IsNullOrEmpty(json))
            {
                try
                {
                    data = JsonUtility.FromJson<T>(json);
                }
                catch (Exception e)
                {
                    Log.e("GameDataMgr: bad saved " + typeof(T).Name + ": " + e.Message);
                }
            }
            return data ?? new T();
        }
    }
}
