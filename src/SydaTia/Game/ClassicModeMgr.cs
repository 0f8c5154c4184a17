/*
 * Hosts classic mode as a MonoBehaviour singleton that registers itself as the current play mode
 * when it wakes. Init builds a 10x10 ClassicModeGrid and starts play. From then on the manager
 * forwards frame updates and touch starts to the grid and runs its coroutines. The prop flags set
 * here are read and cleared by the grid's tap handling. Score changes go through AddScore to the
 * saved mode data.
 */
using System.Collections.Generic;
using HedgehogTeam.EasyTouch;
using Ixberex;
using UnityEngine;

namespace SydaTia.Game
{
    public class ClassicModeMgr : TMonoSingleton<ClassicModeMgr>, IPlayModeMgr, IMgr, IInputObserver
    {
        /// <summary>
        /// The grid expects at least five item prefabs here, one per type, for pooling and sprite
        /// lookup.
        /// </summary>
        public List<GameObject> itemPrefabList = new List<GameObject>();
        
        private int m_Width = 10;
        private int m_Height = 10;
        
        private IMatchChecker m_MatchChecker;
        
        private ClassicModeGrid m_Grid;
        private MonoBehaviour m_Mono;
        
        private bool m_IsUsingClickClearProp = false;
        private bool m_IsUsingClickToChangeProp = false;
        
        public bool IsUsingClickClearProp
        {
            get { return m_IsUsingClickClearProp; }
            set { m_IsUsingClickClearProp = value; }
        }

        public bool IsUsingClickToChangeProp
        {
            get { return m_IsUsingClickToChangeProp; }
            set { m_IsUsingClickToChangeProp = value; }
        }

        private void Awake()
        {
            // Registration happens in Awake, before the world manager is expected to call Init.
            TSingleton<GameWorldMgr>.S.SetPlayMode(this);
        }

        public void Init()
        {
            m_Grid = new ClassicModeGrid(m_Width, m_Height, m_MatchChecker);
            
            StartPlay();
        }
        
        public void Update()
        {
            if (m_Grid != null)
            {
                // The grid has no Unity callbacks of its own, so its hint timer runs only through
                // this call.
                m_Grid.Update();    
            }

            // Pressing C opens the success panel directly.
            if (Input.GetKeyDown(KeyCode.C))
            {
                TMonoSingleton<UIMgr>.S.OpenPanel<UIID>(UIID.ClassicModeSuccessPanel);
            }
        }

        public void StartPlay()
        {
            TSingleton<InputMgr>.S.AddTouchObserver(this);
            
            TMonoSingleton<UIMgr>.S.OpenPanel<UIID>(UIID.ClassicModeGamePanel);
            
            // The hand animation panel opens only when the saved data says this is not a new game.
            if (!TSingleton<GameDataMgr>.S.GetClassicModeData().isNewGame)
            {
                TMonoSingleton<UIMgr>.S.OpenPanel<UIID>(UIID.ClassicModeHandAnimPanel);    
            }
        }

        public void EndPlay()
        {
            TSingleton<InputMgr>.S.RemoveTouchObserver(this);
            
            TMonoSingleton<UIMgr>.S.ClosePanelAsUIID(UIID.ClassicModeGamePanel);
        }

        public void OnLevelFinished()
        {
            Log.i("Level finished");
        }

        public void Restart()
        {
            // Saved score and progress are reset before the board is respawned, so listeners to
            // the restart event see fresh data.
            TSingleton<GameDataMgr>.S.GetClassicModeData().Reset();
            this.m_Grid.Reset();

            TSingleton<EventSystem>.S.Send(EventID.OnClassicModeGameRestart);
        }

        public void Resume()
        {
            this.m_Grid.Reset();
        }

        /// <summary>
        /// Exposes this component as the MonoBehaviour the grid uses for StartCoroutine and delayed
        /// calls.
        /// </summary>
        public MonoBehaviour Mono()
        {
            if (m_Mono == null)
            {
                m_Mono = this;
            }
            return m_Mono;
        }

        public void AddScore(int delta)
        {
            TSingleton<GameDataMgr>.S.GetClassicModeData().AddScore(delta);
            
            TSingleton<EventSystem>.S.Send(EventID.OnAddScore);
        }

        public void StartNextLevel()
        {
            this.m_Grid.Reset();
        }

        public void RefreshItem()
        {
            this.m_Grid.Refresh();
        }

        /// <summary>
        /// Arms a one-shot prop: the grid's next handled tap clears even a single item and then
        /// resets this flag.
        /// </summary>
        public void ClickClear()
        {
            this.m_IsUsingClickClearProp = true;
        }

        public void ClickToChange()
        {
            this.m_IsUsingClickToChangeProp = true;
        }

        public void On_TouchStart(Gesture gesture)
        {
            // Touches that start over GUI are dropped so panel buttons do not also tap the board.
            if (gesture.isOverGui || gesture.IsOverUIElement())
            {
                return;
            }
            this.m_Grid.OnTapped(gesture.startPosition);
        }
        
        public void On_TouchDown(Gesture gesture)
        {
        }

        public void On_TouchUp(Gesture gesture)
        {
        }

        public void On_Swipe(Gesture gesture)
        {
        }

        public void On_Drag(Gesture gesture, bool isTouchStartFromUI)
        {
        }

        public void On_LongTap(Gesture gesture)
        {
        }
    }
}
