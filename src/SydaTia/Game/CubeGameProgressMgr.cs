/*
 * Runs the block-placement game mode: once the asset loader reports both prefabs loaded, it builds
 * an 8x8 grid, opens the game panel and either restores the saved board or opens a continue panel.
 * Three CubeItem slots are dealt random shapes. Select, drag and unselect callbacks check the
 * piece against the grid, preview the covered and completable cells, and on a valid drop fill the
 * cells and queue full rows and columns. The StartClear coroutine then clears them, scores, and
 * redeals after three drops. RefreshGameState decides between the tools panel, the revive panel or
 * play continuing. m_Grid exists only after OnGameReady, so Init must run before any other entry
 * point.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Ixberex;
using Object = System.Object;

namespace SydaTia.Game
{
    public class CubeGameProgressMgr : TMonoSingleton<CubeGameProgressMgr>, IPlayModeMgr
    {
        /// <summary>
        /// Created in OnGameReady; every method that touches the board depends on that having run.
        /// </summary>
        private CubeGrid m_Grid;

        /// <summary>
        /// Three candidate slots, built on the first CreatCubeItem and reused afterwards; slot i is
        /// bound to CubeItemRoot view i.
        /// </summary>
        private CubeItem[] m_CubeItems;

        /// <summary>
        /// The piece being dragged; OnCubeItemDraging ignores drag events from any other piece, and
        /// a drop resets this to null.
        /// </summary>
        private CubeItem m_CurrentItem;

        private CubeItemDataFactory m_DataFactory;

        //选择好后，需要刷新的方块
        private int m_ReadySelectedCubeCount = 0;

        //确认没放置方块的时候，道具是否出现过
        private bool m_ShowedToolsPanel;

        /// <summary>
        /// Set by RefreshGameState; while true, StartClear skips the red-pack step and the redeal
        /// countdown.
        /// </summary>
        private bool m_GameOver = false;

        //分数
        private int m_Score;

        //待增加分数
        private int m_ToAddScore;
        //记录放置方块坐标
        private Vector3 m_PutInCubePos;
        
        public bool GameOver
        {
            get => m_GameOver;
            set => m_GameOver = value;
        }
        
        public int Score
        {
            get => m_Score;
            set => m_Score = value;
        }

        public bool ShowedToolsPanel
        {
            get => m_ShowedToolsPanel;
            set => m_ShowedToolsPanel = value;
        }

        /// <summary>
        /// Registers this object as the active play mode and stops background music; EndPlay starts
        /// a music track again.
        /// </summary>
        void Awake()
        {
            GameWorldMgr.S.SetPlayMode(this);
            MusicMgr.S.StopBgMusic();
        }

        /// <summary>
        /// The callback is registered before StartLoad, so the loader's completion is routed to
        /// OnGameReady.
        /// </summary>
        public void Init()
        {
            CubeGameAssetLoaderMgr.S.SetLoadDoneCallback(OnGameReady);
            CubeGameAssetLoaderMgr.S.StartLoad();
        }

        private void OnGameReady()
        {
            m_Grid = new CubeGrid(8, 8, null);
            m_Grid.SetGridRoot(GridBoard.S.gridRoot);
            // The grid cell prefab is taken from the loader's finished handle, which is why grid
            // setup waits for the load callback.
            m_Grid.SetGridItemObj(CubeGameAssetLoaderMgr.S.grideItemLoader.m_LoadHandler.Result);
            m_Grid.InitGrid();
            
            m_DataFactory = new CubeItemDataFactory();
            
            //开始游戏
            UIMgr.S.OpenPanel(UIID.CubeModeGamePanel);

            //弹窗
            if (GameDataMgr.S.GetCubeModeData().lastScore > 0)
            {
                // With a saved score above zero, StartPlay is not called from here; the continue
                // panel is opened instead.
                UIMgr.S.OpenPanel(UIID.ContinueGamePanel);
            }
            else
            {
                StartPlay();
            }
        }

        /// <summary>
        /// Saved cells from lastPlayItems are refilled before pieces are dealt, so the deal's fit
        /// checks see the restored board; an empty list leaves the board untouched.
        /// </summary>
        public void StartPlay()
        {
            var items = GameDataMgr.S.GetCubeModeData().lastPlayItems;
            if (items.Count > 0)
            {
                for (int i = 0; i < items.Count; i++)
                {
                    m_Grid.FillInItem(items[i].rowIndex, items[i].colIndex, items[i].color);
                }
            }

            // Resetting the flag lets the first stuck position of this session offer a tool panel.
            m_ShowedToolsPanel = false;
            EventSystem.S.Send(EventID.OnShowToolTips, false);
            CreatCubeItem();
        }

        /// <summary>
        /// Resets all per-round state, including m_LastSendValue so analytics score milestones
        /// start counting again, sends the score event so listeners refresh, then empties the board
        /// and deals new pieces.
        /// </summary>
        public void ReStartPlay()
        {
            m_CurrentItem = null;
            m_ReadySelectedCubeCount = 0;
            m_CanClearRow.Clear();
            m_CanClearCol.Clear();
            m_GameOver = false;
            m_ShowedToolsPanel = false;
            EventSystem.S.Send(EventID.OnShowToolTips, false);
            m_Score = 0;
            m_ToAddScore = 0;
            m_LastSendValue = 0;
            EventSystem.S.Send(EventID.OnAddCubeModeScore);
            m_Grid.ClearAll();
            CreatCubeItem();
        }

        public void EndPlay()
        {
            MusicMgr.S.PlayBgMusic("logo_bgm");
            UIMgr.S.ClosePanelAsUIID(UIID.CubeModeGamePanel);
            CubeGameAssetLoaderMgr.S.UnLoad();
        }

        public void OnLevelFinished()
        {
            
        }

        public void Update()
        {
            //重新游戏
            if (Input.GetKeyDown(KeyCode.A))
            {
                ReStartPlay();
            }
        }

        private List<int> m_CanClearRow = new List<int>();

        private List<int> m_CanClearCol = new List<int>();

        private bool needShowRedPack = false;
        private int m_LastSendValue;

        /// <summary>
        /// Deals a shape, colour, mirror flag and rotation to each of the three slots. bigCount
        /// counts dealt pieces that do not fit the current board; after two misfits the next slot
        /// is forced to 1x1. For example, if slots 0 and 1 both fail to fit, slot 2 becomes 1x1.
        /// </summary>
        private void CreatCubeItem()
        {
           m_CurrentItem = null;

           int bigCount = 0;

           if (null == m_CubeItems)
           {
               m_CubeItems = new CubeItem[3];
               for (int i = 0; i < 3; i++)
               {
                   m_CubeItems[i] = new CubeItem();
                   m_CubeItems[i].Init(CubeItemRoot.S.CubeItemViews[i], i);
               }
           }

           for (int i = 0; i < 3; i++)
           {
               CubeType type;

               if (bigCount == 2)
               {
                   type = CubeType._1x1;
               }
               else
               {
                   // Shape type comes from the levels table, keyed on the best score so far and a
                   // random roll in [0,1].
                   type = TDCubeLevelsTable.GetCubeTypeByScore(GameDataMgr.S.GetCubeModeData().historyScore, UnityEngine.Random.Range(0.0f, 1.0f));
               }

               // Integer Random.Range excludes its upper bound, so the colour value is 1 to 6.
               var color = (GridItemType)UnityEngine.Random.Range(1, 7);

               bool needReverse = false;
               
               // Only corner and Z shapes can be mirrored, with an even chance; other shapes are
               // never reversed.
               if (type == CubeType._2_3_corner || type == CubeType._Z)
               {
                   needReverse = UnityEngine.Random.Range(0, 2) == 0;
               }

               // Rotation index 0 to 3.
               int angle = UnityEngine.Random.Range(0, 4);

               m_CubeItems[i].SetCubeData(m_DataFactory.CreatCubeItemData(type, needReverse, angle));

               m_CubeItems[i].SetColor(color);

               var result = CheckCubeItemCanPut(m_CubeItems[i]);

               if (!result)
               {
                   bigCount++;
               }
               m_CubeItems[i].Refresh(result);
           }

           // Three successful drops are needed before StartClear asks for a redeal.
           m_ReadySelectedCubeCount = 3;
        }

        public void RefreshCubeItem()
        {
            CreatCubeItem();
            RefreshGameState();
        }

        /// <summary>
        /// Clears the 3x3 block centred on (row, col), clipped to the board. Index i maps to offset
        /// x = i%3-1, y = i/3-1, so i=0 is up-left and i=4 is the centre. A corner hit at (0,0)
        /// keeps 4 cells and scores 4, whether or not those cells were filled.
        /// </summary>
        public void OnUsingHammer(int row, int col)
        {
            // The popup position is set to the struck cell, so the score event appears there.
            m_PutInCubePos = m_Grid.GridItemArray[row, col].transform.position;//锤子不算连击，记录砸落位置
            
            AudioMgr.S.PlaySoundShoot("clear_5");

            List<int> rows = new List<int>();
            List<int> cols = new List<int>();

            for (int i = 0; i < 9; i++)
            {
                var x = i % 3 - 1;
                var y = i / 3 - 1;

                var r = row + y;
                var c = col + x;
                if (r >= 0 && c >= 0 && r < m_Grid.GetRow() && c < m_Grid.GetCol())
                {
                    rows.Add(r);
                    cols.Add(c);
                }
            }

            for (int i = 0; i < rows.Count; i++)
            {
                m_Grid.ClearGridItem(rows[i], cols[i]);
            }

            RefreshGameState();
            AddScore(rows.Count);
        }

        /// <summary>
        /// Converts a world position to grid indices and reports whether that cell is occupied; the
        /// out values are whatever CalcIndexByPos writes.
        /// </summary>
        public bool CheckGridFilledByPosition(Vector3 position, out int row, out int col)
        {
            row = 0;
            col = 0;
            m_Grid.CalcIndexByPos(position, ref row, ref col);
            return m_Grid.CheckFilled(row, col);
        }

        /// <summary>
        /// The position check runs first and wipes any previous preview, so an invalid spot leaves
        /// the board with no highlight.
        /// </summary>
        public void OnCubeItemSelected(CubeItem item)
        {
            m_CurrentItem = item;

            if (CheckCubeItemCanPutByPosition(item))
            {
                ShowItemFade(item);

                ShowItemCanClearImg(item);
            }
        }

        /// <summary>
        /// Returns true when the piece was dropped onto the board. m_ToAddScore starts from zero so
        /// this drop's cell count and line bonus are scored together.
        /// </summary>
        public bool OnCubeItemUnSelected(CubeItem item)
        {
            m_CurrentItem = null;
            m_ToAddScore = 0;

            //检查这个方块的格子是否正在gridBoard范围内，并且有效
            if (CheckCubeItemCanPutByPosition(item))
            {
                AudioMgr.S.PlaySoundShoot("put_cube");
                //放置方块
                for (int i = 0; i < item.ShowedViews.Count; i++)
                {
                    int row = 0, col = 0;
                    // Each visible cell of the piece is mapped to the board cell under it.
                    m_Grid.CalcIndexByPos(item.ShowedViews[i].transform.position, ref row, ref col);

                    m_Grid.FillInItem(row, col, item.Color);

                    // The first cell's board position becomes the origin for the score popup.
                    if (i == 0)//记录放置基础方块的位置
                    {
                        m_PutInCubePos = m_Grid.GridItemArray[row, col].transform.position;
                    }

                    
                    // Lines are checked after every filled cell, so a row completed by a later
                    // cell of the same piece is still caught; the Contains check keeps each row
                    // queued only once.
                    if (m_Grid.CheckRowCanClear(row))
                    {
                        for (int j = 0; j < m_Grid.GetCol(); j++)
                        {
                            ((CubeGridItem)m_Grid.GridItemArray[row, j]).ChangeColor(item.Color);
                        }

                        if (!m_CanClearRow.Contains(row))
                        {
                            m_CanClearRow.Add(row);
                        }
                    }

                    if (m_Grid.CheckColCanClear(col))
                    {
                        for (int j = 0; j < m_Grid.GetRow(); j++)
                        {
                            ((CubeGridItem)m_Grid.GridItemArray[j, col]).ChangeColor(item.Color);
                        }

                        if (!m_CanClearCol.Contains(col))
                        {
                            m_CanClearCol.Add(col);
                        }
                    }

                    // One point for each cell placed; line bonuses are added later in StartClear.
                    m_ToAddScore++;
                }
                item.HideCubeItem();
                item.OnUnSelected();

                // The clear runs as a coroutine, so this method returns true before the lines are
                // gone.
                StartCoroutine(StartClear());

                return true;
            }

            // A rejected drop only releases the piece; nothing on the board changes.
            item.OnUnSelected();

            return false;
        }

        //刷新游戏状态
        public void RefreshGameState()
        {
            // hasNoCanPut is ANDed with the negated fit result of each visible piece, so it stays
            // true only if none fits; with all three hidden it also stays true, which is why the
            // check below excludes hideCount == 3.
            bool hasNoCanPut = true;
            int hideCount = 0;
            int CanPutCount= 0;
            
            for (int i = 0; i < m_CubeItems.Length; i++)
            {
                if (m_CubeItems[i].Hided == false)
                {
                    var result = CheckCubeItemCanPut(m_CubeItems[i]);
                    m_CubeItems[i].RefreshState(result);

                    if (!result)
                    {
                        if (!m_ShowedToolsPanel)
                        {
                            // While no tool panel has been shown, every visible misfit sends the
                            // show-tip event.
                            EventSystem.S.Send(EventID.OnShowToolTips, true);
                        }
                    }
                    else
                    {
                        CanPutCount++;
                    }
                    hasNoCanPut &= !result;
                }
                else
                {
                    hideCount++;
                }
            }

            // The tip is hidden once every piece left fits.
            if (CanPutCount + hideCount == 3)
            {
                // For example, one hidden piece plus two that fit gives 3 and hides the tip.
                EventSystem.S.Send(EventID.OnShowToolTips, false);
            }
            
            // On the first stuck state, a tool panel opens with a random index 0 or 1; once one
            // has been shown, the game ends and the revive panel opens only when both change and
            // hammer counts are zero or below.
            if (hasNoCanPut && hideCount != 3)
            {
               Log.i(" cant put in anyone !!!");

               if (!m_ShowedToolsPanel)
               {
                   int index = UnityEngine.Random.Range(0, 2);
                   if (index == 0)
                   {
                       Log.i("tips hammer");
                   }
                   else
                   {
                       Log.i("tips change");
                   }
                   UIMgr.S.OpenPanel(UIID.CubeModeToolUsingPanel, index);
               }
               else
               {
                   //道具游戏刚开始就直接清零了，强制判断游戏结束
                   if (GameDataMgr.S.GetCubeModeData().changeCount <= 0 && GameDataMgr.S.GetCubeModeData().hammerCount <= 0)
                   {
                       m_GameOver = true;
                       UIMgr.S.OpenPanel(UIID.CubeModeRevivePanel);
                   }
               }
            }
            else
            {
                // Reached when some visible piece fits or every piece has been placed.
                m_GameOver = false;
            }
        }

        /// <summary>
        /// Clears every second filled cell, the odd indices of CurFilledItems, then redeals and
        /// rechecks. With 5 filled cells, indices 1 and 3 are cleared. The cells are copied into a
        /// separate list first, so the clearing loop does not walk CurFilledItems itself.
        /// </summary>
        public void Revive()
        {
            m_ShowedToolsPanel = false;
            EventSystem.S.Send(EventID.OnShowToolTips, false);
            
            List<CubeGridItem> finalCubeItemsList = new List<CubeGridItem>();

            for (int i = 0; i < m_Grid.CurFilledItems.Count; i++)
            {
                if (i % 2 == 1)
                {
                    finalCubeItemsList.Add(m_Grid.CurFilledItems[i]);
                }
            }

            for (int i = 0; i < finalCubeItemsList.Count; i++)
            {
                finalCubeItemsList[i].OnClear();
            }

            CreatCubeItem();
            RefreshGameState();

        }

        /// <summary>
        /// The line bonus is the cells per line times the number of lines: on 8x8, one row plus one
        /// column adds 8 + 8 = 16 to the placed-cell count. The coroutine waits for the grid's
        /// row/column clear to finish.
        /// </summary>
        IEnumerator StartClear()
        {
            if (m_CanClearRow.Count > 0 || m_CanClearCol.Count > 0)
            {
                needShowRedPack = true;
                m_ToAddScore += m_Grid.GetCol() * m_CanClearCol.Count;
                m_ToAddScore += m_Grid.GetRow() * m_CanClearRow.Count;
                yield return m_Grid.ClearRowCol(m_CanClearRow.ToArray(), m_CanClearCol.ToArray());
            }

            // One more frame passes before the queues are emptied and the game state is
            // re-evaluated.
            yield return null;

            m_CanClearRow.Clear();
            m_CanClearCol.Clear();
            RefreshGameState();

             if (!m_GameOver)
             {
                 if (needShowRedPack)
                 {
                     needShowRedPack = false;
                     
                     // The red-pack step needs the stored RedPack value to be at most 8500 and a
                     // rewarded ad to be available.
                     if (PlayerPrefs.GetFloat("RedPack", 0f) <= 8500f && AdsManager.isRewardAd())
                     {
                         var money = BonusMgr.S.GetBonusValue();
                         if (money > 0)
                         {
                             UIMgr.S.OpenPanel(UIID.RedPackResultPanel, money);
                         }
                         else
                         {
                             if (GameplayMgr.S.ClearInterReady)
                             {
                                 Debug.Log("TSingleton<AdHelper>.S.ShowInterAD('CubeGameProgressMgr', 'Inter0');");
                             }
                         }
                     }
                 }
                 
                 // Counts down the three drops; at zero, new pieces are dealt and the state is
                 // checked again after 0.1 s on GridBoard.
                 m_ReadySelectedCubeCount--;
                 if (m_ReadySelectedCubeCount <= 0)
                 {
                     GridBoard.S.CallWithDelay(()=>{CreatCubeItem(); RefreshGameState();}, 0.1f);
                 }
             }
             
             // Score is applied even when the game has just ended.
             if (m_ToAddScore > 0)
             {
                 AddScore(m_ToAddScore);
             }
        }

        /// <summary>
        /// Adds delta, fires an analytics event each time score/10 reaches a new high (e.g. 18 plus
        /// 5 gives 23, so 2 &gt; 1 sends), saves the running score and raises the best score, then
        /// sends the popup position with the delta.
        /// </summary>
        private void AddScore(int delta)
        {
            m_Score += delta;
            int value = m_Score / 10;
            if (value > m_LastSendValue)
            {
                m_LastSendValue = value;
                DataAnalysisMgr.S.CustomEvent("PutScore", m_Score.ToString());
            }
            GameDataMgr.S.GetCubeModeData().SetLastScore(m_Score);

            if (m_Score > GameDataMgr.S.GetCubeModeData().historyScore)
            {
                GameDataMgr.S.GetCubeModeData().SetHitoryScore(m_Score);
            }

            EventSystem.S.Send(EventID.OnAddCubeModeScore, m_PutInCubePos, delta);
        }

        /// <summary>
        /// Preview refresh while dragging; the position check clears old highlights even when the
        /// new spot is invalid.
        /// </summary>
        public void OnCubeItemDraging(CubeItem item)
        {
            if (m_CurrentItem != item)
            {
                return;
            }
            if (CheckCubeItemCanPutByPosition(item))
            {
                ShowItemFade(item);
                ShowItemCanClearImg(item);
            }
        }

        /// <summary>
        /// Replaces the slot's shape with an unrotated 1x1 and marks it placeable without a board
        /// check; no new colour is set.
        /// </summary>
        public void OnUsingBombAtCube(int index)
        {
            m_CubeItems[index].ShowBombEffect();

            var cubeData = m_DataFactory.CreatCubeItemData(CubeType._1x1, false, 0);
            m_CubeItems[index].SetCubeData(cubeData);
            m_CubeItems[index].Refresh(true);
        }

        /// <summary>
        /// First clears every fade and can-clear image and the fade list, so each call starts with
        /// a blank preview. All cells must be inside the board before any index is computed; then
        /// any occupied cell rejects the spot.
        /// </summary>
        private bool CheckCubeItemCanPutByPosition(CubeItem item)
        {
            for (int i = 0; i < m_Grid.GetRow(); i++)
            {
                for (int j = 0; j < m_Grid.GetCol(); j++)
                {
                    ((CubeGridItem)m_Grid.GridItemArray[i, j]).ShowFadeImg(false, GridItemType.None);
                    ((CubeGridItem)m_Grid.GridItemArray[i, j]).ShowCanClearImg(false, GridItemType.None);
                }
            }
            
            m_Grid.CurShowFadeItems.Clear();
            
            //是否有方块格子出界
            for (int i = 0; i < item.ShowedViews.Count; i++)
            {
                if (!m_Grid.CheckPosInGrid(item.ShowedViews[i].transform.position))
                {
                    return false;    
                }
            }

            //是否有非空格子
            for (int i = 0; i < item.ShowedViews.Count; i++)
            {
                int row = 0, col = 0;
                m_Grid.CalcIndexByPos(item.ShowedViews[i].transform.position, ref row, ref col);
                if (m_Grid.CheckFilled(row, col))
                {
                    return false;
                }
            }

            return true;
        }

        private void ShowItemFade(CubeItem item)
        {
            for (int i = 0; i < item.ShowedViews.Count; i++)
            {
                int row = 0, col = 0;
                m_Grid.CalcIndexByPos(item.ShowedViews[i].transform.position, ref row, ref col);
                m_Grid.ShowFade(row, col, item.Color);
            }
        }

        /// <summary>
        /// Walks the shape mask row by row; each mask value of 1 corresponds to the next entry of
        /// ShowedViews, so those views must be in mask order. The distinct rows and columns touched
        /// are collected, and any whose completion this piece would cause are highlighted in the
        /// piece's colour.
        /// </summary>
        private void ShowItemCanClearImg(CubeItem item)
        {
            List<int> crossRows = new List<int>();
            List<int> crossCols = new List<int>();

            int datIndex = 0;
            int viewIndex = 0;
            for (int i = 0; i < item.Data.Row; i++)
            {
                for (int j = 0; j < item.Data.Col; j++)
                {
                    if (item.Data.Datas[datIndex] == 1)
                    {
                        int row = 0;
                        int col = 0;
                        m_Grid.CalcIndexByPos(item.ShowedViews[viewIndex].transform.position, ref row, ref col);
                        if (!crossRows.Contains(row))
                        {
                            crossRows.Add(row);
                        }

                        if (!crossCols.Contains(col))
                        {
                            crossCols.Add(col);
                        }

                        viewIndex++;
                    }
                    datIndex++;
                }
            }

            //遍历所有行，检查当前方块放置后是否可以消除整行
            for (int i = 0; i < crossRows.Count; i++)
            {
                if (m_Grid.CheckRowCanClearWithCube(crossRows[i]))
                {
                    for (int j = 0; j < m_Grid.GetCol(); j++)
                    {
                        ((CubeGridItem)m_Grid.GridItemArray[crossRows[i], j]).ShowCanClearImg(true, item.Color);
                    }
                }
            }

            for (int i = 0; i < crossCols.Count; i++)
            {
                if (m_Grid.CheckColCanClearWithCube(crossCols[i]))
                {
                    for (int j = 0; j < m_Grid.GetRow(); j++)
                    {
                        ((CubeGridItem)m_Grid.GridItemArray[j, crossCols[i]]).ShowCanClearImg(true, item.Color);
                    }
                }
            }
        }

        /// <summary>
        /// Checks the piece against the whole board, not its current position, and logs the result.
        /// </summary>
        private bool CheckCubeItemCanPut(CubeItem item)
        {
            bool result = m_Grid.CheckCubeItemCanPutIn(item);
            Log.i("can put " + result);
            return result;
        }
    }
}
