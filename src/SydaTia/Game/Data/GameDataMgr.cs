using Ixberex;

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
            return m_ClassicModeData ?? (m_ClassicModeData = Load<ClassicModeData>());
        }

        public CubeModeData GetCubeModeData()
        {
            return m_CubeModeData ?? (m_CubeModeData = Load<CubeModeData>());
        }

        public PlayerInfoData GetPlayerInfoData()
        {
            return m_PlayerInfoData ?? (m_PlayerInfoData = Load<PlayerInfoData>());
        }

        public MainTaskData GetMainTaskData()
        {
            return m_MainTaskData ?? (m_MainTaskData = Load<MainTaskData>());
        }

        public void Save(object data)
        {
            PrefsJson.Save(KEY_PREFIX + data.GetType().Name, data);
        }

        private static T Load<T>() where T : class, new()
        {
            return PrefsJson.Load<T>(KEY_PREFIX + typeof(T).Name);
        }
    }
}
