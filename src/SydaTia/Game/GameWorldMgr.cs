using Ixberex;
using UnityEngine;

namespace SydaTia.Game
{
    /// <summary>
    /// Switches play modes as loading a scene would: leaving a mode ends it and destroys its
    /// objects; entering one creates them again (from their prefabs) and calls Init.
    /// </summary>
    public class GameWorldMgr : TSingleton<GameWorldMgr>
    {
        private IPlayModeMgr m_PlayMode;
        private GamePlayMode m_CurrentMode = GamePlayMode.CubeMode;

        public GamePlayMode CurrentMode
        {
            get { return m_CurrentMode; }
        }

        /// <summary>
        /// Called by a mode manager when it is created.
        /// </summary>
        public void SetPlayMode(IPlayModeMgr playMode)
        {
            m_PlayMode = playMode;
            m_CurrentMode = playMode is ClassicModeMgr ? GamePlayMode.ClassicMode : GamePlayMode.CubeMode;
            Log.i("GameWorldMgr play mode: " + m_CurrentMode);
        }

        public void PlayClassicMode()
        {
            LeaveMode();
            TMonoSingleton<ClassicModeMgr>.S.Init();
        }

        public void PlayCubeMode()
        {
            LeaveMode();
            TMonoSingleton<CubeGameProgressMgr>.S.Init();
        }

        public void OnEnterHome()
        {
            LeaveMode();
            TMonoSingleton<UIMgr>.S.OpenPanel(UIID.MainGamePanel);
        }

        private void LeaveMode()
        {
            var mono = m_PlayMode as MonoBehaviour;
            if (mono != null)
            {
                m_PlayMode.EndPlay();
            }
            m_PlayMode = null;

            // Cube mode: its manager, board, pieces and loader; classic mode: its manager, which
            // also holds the tiles.
            DestroyAll<CubeGameProgressMgr>();
            DestroyAll<GridBoard>();
            DestroyAll<CubeItemRoot>();
            DestroyAll<CubeGameAssetLoaderMgr>();
            DestroyAll<ClassicModeMgr>();
        }

        /// <summary>
        /// Destroyed at once, so the next TMonoSingleton.S creates a fresh object.
        /// </summary>
        private static void DestroyAll<T>() where T : MonoBehaviour
        {
            foreach (var obj in Object.FindObjectsOfType<T>())
            {
                Object.DestroyImmediate(obj.gameObject);
            }
        }
    }
}
