/*
 * Runs the classic tap-to-clear board: a width-by-height array of pooled items that are spawned,
 * flood-filled by type, cleared, dropped and collapsed. A tap in IDLE state goes to OnTapGridItem.
 * That method flags the connected group with Match, removes it from the array and queues each
 * survivor's fall. It then delays SetState(DROPPING), whose coroutine animates the falls, closes
 * empty columns and calls CheckAvailable. CheckAvailable either stores a hint group or ends the
 * level. The isChecked and isMatched flags on each item are the shared state the two flood fills
 * depend on, so they must be reset before each pass.
 */
using System;
using System.Collections.Generic;
using Ixberex;
using UnityEngine;

namespace SydaTia.Game
{
    /// <summary>
    /// The grid is not a MonoBehaviour, so its Update must be driven by ClassicModeMgr, and its
    /// coroutines and delayed calls run on the manager's MonoBehaviour.
    /// </summary>
    public class ClassicModeGrid : GridBase
    {
        /// <summary>
        /// Smallest connected group that a normal tap clears and that CheckAvailable counts as a
        /// legal move.
        /// </summary>
        private int m_MinMatchCount = 2;
        /// <summary>
        /// World position of cell (x, y) is (x * m_CellWidth, y * m_CellHeight), so y = 0 is the
        /// lowest row and drops move items toward smaller y.
        /// </summary>
        private float m_CellWidth = 1f;
        private float m_CellHeight = 1f;
        
        // Grid item move
        private float m_DropSpeed = 8f;
        /// <summary>
        /// Seconds between entering DROPPING and starting the fall animations.
        /// </summary>
        private float m_DropDelay = 0.2f;
        
        /// <summary>
        /// Running points for the current tap: reset to m_StartScore and raised by m_DeltaScore
        /// after each delayed clear, giving 5, 15, 25, … for successive items.
        /// </summary>
        private int m_Score = 0;
        
        // Tap tip related
        private float m_LastTapTime = 0;
        
        private bool m_IsShowingTip = false;
        
        private int m_StartScore = 5;
        private int m_DeltaScore = 10;

        /// <summary>
        /// Number of items removed by the current tap; it also staggers their delayed clears and
        /// the start of dropping.
        /// </summary>
        private int m_ClearGridItemCount = 0;

        /// <summary>
        /// Last group found by CheckAvailable, shown as the hint; null after Reset until the next
        /// check.
        /// </summary>
        private List<ClassicGridItem> m_TipItemList;

        /// <summary>
        /// Seconds without a tap before the hint is shown.
        /// </summary>
        private float m_TipTapInterval = 5f;
        
        /// <summary>
        /// Indexed [x, y]; a null cell is empty, and every item's posX/posY must match its cell
        /// here.
        /// </summary>
        private ClassicGridItem[,] m_ClassicGridItemArray;

        private bool m_IsLevelCompleteSpineAnimShowed = false;
        
        private ClassicModeGamePanel m_GamePanel;

        /// <summary>
        /// Set when no move remains; blocks taps until Reset.
        /// </summary>
        private bool m_IsLevelFinished = false;
        
        public ClassicModeGrid(int width, int height, IMatchChecker matchChecker) : base(width, height, matchChecker)
        {
        }

        protected override void Init()
        {
            // Pools must exist before SpawnItems, because spawning allocates from pools keyed by
            // the type name.
            base.Init();
            
            InitPool();
            
            SpawnItems();
            
            m_GamePanel = GameObject.FindObjectOfType<ClassicModeGamePanel>();
        }

        /// <summary>
        /// Rebuilds the board for a new or restarted level. Zeroing m_LastTapTime stops the hint
        /// timer until the first tap.
        /// </summary>
        public void Reset()
        {
            m_IsLevelFinished = false;
            m_LastTapTime = 0f;
            m_TipItemList = null;
            RecycleAllItems();
            SpawnItems();
        }
        
        public void OnTapped(Vector3 screenPos)
        {
            // Raycasting with a zero direction only hits a collider under the tapped world point.
            Vector2 pos = Camera.main.ScreenToWorldPoint(screenPos);
            RaycastHit2D hit = Physics2D.Raycast(pos, Vector2.zero);
            if (hit.transform != null)
            {
                var classicGridItem = hit.transform.GetComponent<ClassicGridItem>();
                if (classicGridItem != null)
                {
                    Log.i("Class mode item obj clicked");
                    // Taps during CLEARING or DROPPING are ignored, so the array is never changed
                    // while items are still moving.
                    if (m_State == State.IDLE)
                    {
                        m_LastTapTime = Time.time;
                        m_IsShowingTip = false;
                        OnTapGridItem(classicGridItem);
                    }
                }
            }
        }
        
        public void Update()
        {
            // A zero tap time means no tap since Reset, so no hint is shown before the first move.
            if (m_LastTapTime != 0f)
            {
                if (Time.time - m_LastTapTime > m_TipTapInterval)
                {
                    // m_IsShowingTip keeps the hint to one showing per idle spell; OnTapped clears
                    // it again.
                    if (!m_IsShowingTip)
                    {
                        m_IsShowingTip = true;
                        ShowTapTip();
                    }
                }
            }
        }

        /// <summary>
        /// Recolours every remaining item in place with a random type in 1..5; positions stay the
        /// same, and it does nothing while the grid is not IDLE. The hint and the level end are
        /// then checked again for the new colours.
        /// </summary>
        public void Refresh()
        {
            if (m_State != State.IDLE)
            {
                return;
            }
            
            for (int i = 0; i < m_GridWidth; i++)
            {
                for (int j = 0; j < m_GridHeight; j++)
                {
                    var classicGridItem = m_ClassicGridItemArray[i, j];
                    if (classicGridItem != null)
                    {
                        var itemType = ( GridItemType )UnityEngine.Random.Range(1, 6);
                        var sprite = GetGridItemSprite(itemType);
                        classicGridItem.ChangeType(itemType, sprite);
                    }
                }
            }
            CheckAvailable();
        }
        
        /// <summary>
        /// Assigning the same state again does nothing, so the drop coroutine starts at most once
        /// for each switch into DROPPING.
        /// </summary>
        private void SetState(State state)
        {
            if (m_State == state)
            {
                return;
            }

            if (state == State.DROPPING)
            {
                if (m_State != state)
                {
                    // The coroutine starts before m_State changes, but its first step waits
                    // m_DropDelay, so the state is already DROPPING when it works on the array.
                    TMonoSingleton<ClassicModeMgr>.S.Mono().StartCoroutine(StartDroppingNodesRoutine());
                    m_State = state;    
                }
            }
            else
            {
                m_State = state;   
            }
        }

        /// <summary>
        /// Target positions were already written into the array by OnTapGridItem. This routine only
        /// plays the moves, resets both flood-fill flags on every item, waits for the slowest item,
        /// collapses empty columns, and rechecks for moves before returning to IDLE.
        /// </summary>
        private System.Collections.IEnumerator StartDroppingNodesRoutine()
        {
            yield return new WaitForSeconds(m_DropDelay);

            float longestMovingTime = 0;
            for (int i = 0; i < this.m_GridWidth; i++)
            {
                for (int j = 0; j < this.m_GridHeight; j++)
                {
                    var node = this.m_ClassicGridItemArray[i, j];
                    if (node != null)
                    {
                        node.StartMoveToTarget();
                        node.isChecked = false;
                        node.isMatched = false;
                        
                        if (node.MoveDuration > longestMovingTime)
                        {
                            longestMovingTime = node.MoveDuration;
                        }    
                    }
                }
            }
            
            // Waiting for the longest MoveDuration keeps the column collapse from starting while
            // an item is still falling.
            yield return new WaitForSeconds(longestMovingTime);

            var movingTime = MoveColumnIfNeed();
            // MoveColumnIfNeed returns -1 when no column moved, so there is no extra wait then.
            if (movingTime > 0)
            {
                yield return new WaitForSeconds(movingTime);
            }
            
            CheckAvailable();
            SetState(State.IDLE);
        }

        /// <summary>
        /// Reports whether the array, in its current layout, holds any same-type connected group of
        /// at least m_MinMatchCount items. It leaves no hint list behind.
        /// </summary>
        private bool CanClear()
        {
            // isChecked is cleared on every item first, because Check skips flagged items and a
            // previous pass would otherwise hide groups.
            bool canClear = false;
            for (int x = 0; x < m_GridWidth; x++)
            {
                for (int y = 0; y < m_GridHeight; y++)
                {
                    var item = this.m_ClassicGridItemArray[x, y];
                    if (item != null)
                    {
                        item.isChecked = false;
                    }
                }
            }
            for (int x = 0; x < m_GridWidth; x++)
            {
                for (int y = 0; y < m_GridHeight; y++)
                {
                    var item = m_ClassicGridItemArray[x, y];
                    if (item != null)
                    {
                        var list = Check(x, y, item.itemType);
                        if (list.Count >= m_MinMatchCount)
                        {
                            canClear = true;
                            // break leaves only the y loop; canClear stays true whatever the
                            // remaining scans find.
                            break;
                        }
                    }
                }
            }
            return canClear;
        }
        
        /// <summary>
        /// Stores the first group large enough to clear as the hint and returns. If no item belongs
        /// to such a group, the level ends.
        /// </summary>
        private void CheckAvailable()
        {
            for (int x = 0; x < m_GridWidth; x++)
            {
                for (int y = 0; y < m_GridHeight; y++)
                {
                    var item = this.m_ClassicGridItemArray[x, y];
                    if (item != null)
                    {
                        item.isChecked = false;
                    }
                }
            }
            for (int x = 0; x < m_GridWidth; x++)
            {
                for (int y = 0; y < m_GridHeight; y++)
                {
                    var item = m_ClassicGridItemArray[x, y];
                    if (item != null)
                    {
                        // Each call floods from an unchecked item, so each group is measured once.
                        // The list of an earlier, too-small group is overwritten by the next one.
                        m_TipItemList = Check(x, y, item.itemType);
                        if (m_TipItemList.Count >= m_MinMatchCount)
                        {
                            return;
                        }
                    }
                }
            }
            
            OnLevelFinish();
        }

        /// <summary>
        /// Recursive four-way flood fill that collects connected items of the given type and marks
        /// them isChecked. Out-of-range coordinates return null, which callers skip; visited or
        /// different cells return an empty list. Recursion depth can reach the group size, up to
        /// width*height.
        /// </summary>
        protected List<ClassicGridItem> Check(int posX, int posY, GridItemType type)
        {
            if (posX < 0 || posY < 0 || posX >= m_GridWidth || posY >= m_GridHeight)
            {
                return null;
            }
            
            List<ClassicGridItem> list = new List<ClassicGridItem>();
            
            ClassicGridItem gridItem = this.m_ClassicGridItemArray[posX, posY];
            if (gridItem != null && !gridItem.isChecked && gridItem.itemType == type)
            {
                gridItem.isChecked = true;
                list.Add(gridItem);
                
                List<ClassicGridItem> checkList = Check(posX - 1, posY, type);
                if (checkList != null)
                {
                    list.AddRange(checkList);
                }
                
                checkList = Check(posX + 1, posY, type);
                if (checkList != null)
                {
                    list.AddRange(checkList);
                }
                
                checkList = Check(posX, posY - 1, type);
                if (checkList != null)
                {
                    list.AddRange(checkList);
                }
                
                checkList = Check(posX, posY + 1, type);
                if (checkList != null)
                {
                    list.AddRange(checkList);
                }
            }
            return list;
        }
        
        private void ShowTapTip()
        {
            // m_TipItemList is null after Reset and can hold a short list from the last failed
            // scan, so the size is checked again here.
            if (m_TipItemList != null)
            {
                if (m_TipItemList.Count >= m_MinMatchCount)
                {
                    for (int i = 0; i < m_TipItemList.Count; i++)
                    {
                        m_TipItemList[i].ShowTipEffect();
                    }
                }    
            }
        }

        /// <summary>
        /// Shifts every column left by the number of empty columns to its left. With columns 2 and
        /// 5 empty, column 3 goes to 2, column 4 to 3 and column 6 to 4. It returns the longest
        /// move duration, or -1 when nothing moves.
        /// </summary>
        private float MoveColumnIfNeed()
        {
            float movedDistance = -1f;
            
            List<int> emptyColumnList = new List<int>();
            for (int i = 0; i < m_GridWidth; i++)
            {
                bool columnIsEmpty = true;
                for (int j = 0; j < m_GridHeight; j++)
                {
                    if (m_ClassicGridItemArray[i, j] != null)
                    {
                        columnIsEmpty = false; break;
                    }
                }
                if (columnIsEmpty)
                {
                    emptyColumnList.Add(i);
                }
            }

            if (emptyColumnList.Count > 0)
            {
                // Scanning left to right keeps this order safe: a column's target is either empty
                // or was already moved out earlier in this loop.
                for (int x = 0; x < m_GridWidth; x++)
                {
                    var newX = x;
                    
                    for (int i = 0; i < emptyColumnList.Count; i++)
                    {
                        if (emptyColumnList[i] < x)
                        {
                            newX--;
                        }   
                    }

                    if (newX != x)
                    {
                        for (int y = 0; y < m_GridHeight; y++)
                        {
                            var node = m_ClassicGridItemArray[x, y];
                            if (node != null)
                            {
                                node.posX = newX;
                                node.posY = y;
                                // Unlike drops, these moves start at once, because this runs
                                // inside the drop coroutine after the falls are done.
                                node.PrepareMoveTarget(new Vector2(newX * m_CellWidth, y * m_CellHeight), m_DropSpeed);
                                m_ClassicGridItemArray[newX, y] = node;
                                m_ClassicGridItemArray[x, y] = null;
                                node.StartMoveToTarget();

                                if (node.MoveDuration > movedDistance)
                                {
                                    movedDistance = node.MoveDuration;
                                }
                            }
                        }
                    }
                }
            }
            
            return movedDistance;
        }

        /// <summary>
        /// Looks up the sprite of the first of the five item prefabs whose type matches; returns
        /// null when none does.
        /// </summary>
        private Sprite GetGridItemSprite(GridItemType type)
        {
            for (int i = 1; i <= 5; i++)
            {
                var obj = TMonoSingleton<ClassicModeMgr>.S.itemPrefabList[i - 1];
                if (obj.GetComponent<ClassicGridItem>().itemType == type)
                {
                    return obj.GetComponent<SpriteRenderer>().sprite;
                }
            }

            return null;
        }
        
        /// <summary>
        /// Creates one pool per prefab type, named by type.ToString(). SpawnItems and Kill depend
        /// on the same names, so the prefab list must hold at least five entries with distinct
        /// types.
        /// </summary>
        private void InitPool()
        {
            for (int i = 1; i <= 5; i++)
            {
                var obj = TMonoSingleton<ClassicModeMgr>.S.itemPrefabList[i - 1];
                var type = obj.GetComponent<ClassicGridItem>().itemType;
                
                TMonoSingleton<GameObjectPoolMgr>.S.AddPool(type.ToString(), obj, 100, 100);
            }
        }

        private void ClearPool()
        {
            for (int i = 1; i <= 5; i++)
            {
                var obj = TMonoSingleton<ClassicModeMgr>.S.itemPrefabList[i - 1];
                var type = obj.GetComponent<ClassicGridItem>().itemType;
        
                TMonoSingleton<GameObjectPoolMgr>.S.RemovePool(type.ToString(), true);
            }
        }

        /// <summary>
        /// Returns every item to its pool without a clear effect and empties the array.
        /// </summary>
        private void RecycleAllItems()
        {
            for (int i = 0; i < m_GridWidth; i++)
            {
                for (int j = 0; j < m_GridHeight; j++)
                {
                    var gridItem = m_ClassicGridItemArray[i, j];
                    if (gridItem != null)
                    {
                        gridItem.Kill(false);
                        m_ClassicGridItemArray[i, j] = null;
                    }
                }
            }
        }
        
        private void SpawnItems()
        {
            // The array is created on the first spawn only; Reset reuses it after RecycleAllItems
            // has nulled every cell.
            if (m_ClassicGridItemArray == null)
            {
                m_ClassicGridItemArray = new ClassicGridItem[m_GridWidth, m_GridHeight];   
            }

            // Each board uses three distinct types picked from 1..5, so every cell is one of those
            // three.
            var array = arrayRandom(1, 5, 3);
            int count = 0;
            
            for (int i = 0; i < m_GridWidth; i++)
            {
                for (int j = 0; j < m_GridHeight; j++)
                {
                    int index = UnityEngine.Random.Range(0, array.Length);
                    
                    GridItemType type = (GridItemType)(array[index]);
                    var obj = TMonoSingleton<GameObjectPoolMgr>.S.Allocate(type.ToString());
                    obj.transform.parent = TMonoSingleton<ClassicModeMgr>.S.transform;
                    obj.transform.position = new Vector3(i * m_CellWidth, j * m_CellHeight, 0);
                    
                    ClassicGridItem gridItem = obj.GetComponent<ClassicGridItem>();
                    gridItem.Init();
                    gridItem.posX = i;
                    gridItem.posY = j;
                    m_ClassicGridItemArray[i, j] = gridItem;
                    
                    count++;
                    Log.i("Couont: " + count + "Spawn grid item,x: " + i + " y : " + j + " gameObject position: " + obj.transform.position);
                }
            }
        }

        /// <summary>
        /// Handles one tap on an item. Prop modes take priority. Otherwise it flood-fills the
        /// tapped group and, if the group is large enough, clears it with staggered delays. In the
        /// same pass it rewrites the array so the survivors in each column sit on the cells below.
        /// Dropping then starts after a delay.
        /// </summary>
        private void OnTapGridItem(ClassicGridItem gridItem)
        {
            if (m_IsLevelFinished)
            {
                return;
            }
            
            if (gridItem != null)
            {
                if (TMonoSingleton<ClassicModeMgr>.S.IsUsingClickToChangeProp)
                {
                    // The change prop is handled by whoever listens to this event; its flag is not
                    // reset here.
                    TSingleton<EventSystem>.S.Send(EventID.OnChangePropItemTapped, gridItem.transform.position, gridItem);
                    return;
                }
                
                // close selection
                if (m_GamePanel == null)
                {
                    m_GamePanel = GameObject.FindObjectOfType<ClassicModeGamePanel>();
                }
                
                if (m_GamePanel != null)
                {
                    // Taps are ignored while the panel's selection is open.
                    if (!m_GamePanel.IsSelectGridClosed())
                    {
                        return;
                    }
                }

                m_ClearGridItemCount = 0;
                m_Score = m_StartScore;
                // Match sets isMatched on every item in the group; the column pass below uses that
                // flag.
                var matchList = Match(gridItem.posX, gridItem.posY, gridItem.itemType);

                var minMatchCount = m_MinMatchCount;
                if (TMonoSingleton<ClassicModeMgr>.S.IsUsingClickClearProp)
                {
                    // The clear prop lets a single tap remove even a lone item. It is used up by
                    // this tap whether or not anything is cleared.
                    minMatchCount = 1;
                    TMonoSingleton<ClassicModeMgr>.S.IsUsingClickClearProp = false;
                }
                
                if (matchList.Count >= minMatchCount)
                {
                    SetState(State.CLEARING);
                    // Scanning each column bottom to top, moveDistance counts matched items seen
                    // so far. Each later unmatched item moves down by that count: with y = 1 and y
                    // = 2 matched, the item at y = 4 goes to y = 2.
                    for (int i = 0; i < m_GridWidth; i++)
                    {
                        int moveDistance = 0;
                        for (int j = 0; j < m_GridHeight; j++)
                        {
                            var node = this.m_ClassicGridItemArray[i, j];
                            if (node != null)
                            {
                                if (node.isMatched)
                                {
                                    this.m_ClassicGridItemArray[i, j] = null;
                                    moveDistance++;
                                    
                                    
                                    // The index is copied so each delayed action keeps its own
                                    // delay; the field keeps counting.
                                    var clearIndex = this.m_ClearGridItemCount;

                                    // The action reads m_Score when it runs and raises it
                                    // afterwards. Points therefore grow in the order the clears
                                    // fire, not in scan order.
                                    Action action = () =>
                                    {
                                        node.Kill(true);
                                        var pos = node.transform.position;
                                        TSingleton<EventSystem>.S.Send(EventID.OnSpawnScoreItem,
                                            pos, this.m_Score);
                                        TMonoSingleton<ClassicModeMgr>.S.AddScore(this.m_Score);
                                        this.m_Score += this.m_DeltaScore;
                                        var effectName = this.GetClearEffectNameByType(node.itemType);
                                        TSingleton<EffectMgr>.S.ShowEffect(effectName, pos, 2);
                                    };
                                    
                                    // Clears are staggered by 0.03 s each, so the fifth removed
                                    // item disappears 0.12 s after the first.
                                    UnityExtensions.CallWithDelay(TMonoSingleton<ClassicModeMgr>.S.Mono(), action, clearIndex * 0.03f);
                                    
                                    m_ClearGridItemCount++;
                                }
                                else if(moveDistance > 0)
                                {
                                    int newX = i;
                                    int newY = j - moveDistance;
                                    node.posX = newX;
                                    node.posY = newY;
                                    node.PrepareMoveTarget(new Vector2(newX * m_CellWidth, newY * m_CellHeight), m_DropSpeed);
                                    m_ClassicGridItemArray[newX, newY] = node;
                                    m_ClassicGridItemArray[i, j] = null;
                                }
                            }
                        }
                    }

                    // Five or more items in one tap trigger the cheer animation event.
                    if (m_ClearGridItemCount >= 5)
                    {
                        TSingleton<EventSystem>.S.Send(EventID.OnShowCheerSpine, m_ClearGridItemCount);
                    }
                    
                    // PlayClearSound itself returns for counts below 5.
                    if (m_ClearGridItemCount >= 2)
                    {
                        // 播放音效
                        PlayClearSound(m_ClearGridItemCount);
                        
                        // 判断可以消除之后
                        if (CanClear() && PlayerPrefs.GetFloat("RedPack", 0) <= 8500 && AdsManager.isRewardAd())
                        {
                            float bonus = TSingleton<BonusMgr>.S.GetBonusValue();
                            if (bonus > 0)
                            {
                                // A positive bonus opens the check card panel with that value.
                                TMonoSingleton<UIMgr>.S.OpenPanel<UIID>(UIID.ClassicModeCheckCard, bonus);
                            }
                            else
                            {
                                if (TMonoSingleton<GameplayMgr>.S.ClearInterReady)
                                {
                                    Debug.Log("TSingleton<AdHelper>.S.ShowInterAD('ClassicModeGrid', 'Inter0');");
                                }
                            }
                        }
                    }

                    Action startDropping = () =>
                    {
                        this.SetState(State.DROPPING);
                    };
                    // Dropping starts 0.05 s per cleared item after the tap, which is later than
                    // the last clear at 0.03 s per item.
                    UnityExtensions.CallWithDelay(TMonoSingleton<ClassicModeMgr>.S.Mono(), startDropping, this.m_ClearGridItemCount * 0.05f);
                }
                else
                {
                    // Flags are undone when the group is too small, otherwise those items would be
                    // skipped by later Match calls.
                    for (int i = 0; i < matchList.Count; i++)
                    {
                        matchList[i].isMatched = false;
                    }
                }

                matchList.Clear();
            }
        }

        /// <summary>
        /// Only counts of five or more play a sound; 5, 6 and 7 pick their own names, and higher
        /// counts keep "clear_5".
        /// </summary>
        private void PlayClearSound(int count)
        {
            if (count < 5)
            {
                return;
            }

            var soundName = "clear_5";

            if (count == 5)
            {
                soundName = "clear_5";
            }
            else if (count == 6)
            {
                soundName = "clear_6";
            }
            else if (count == 7)
            {
                soundName = "clear_7";
            }
            
            TMonoSingleton<AudioMgr>.S.PlaySound(soundName, false);
        }
        
        /// <summary>
        /// Same flood fill as Check, but it marks isMatched. That lets the tap group be tracked
        /// separately from the hint scan's isChecked.
        /// </summary>
        private List<ClassicGridItem> Match(int x, int y, GridItemType type)
        {
            if (x < 0 || y < 0 || x >= m_GridWidth || y >= m_GridHeight)
            {
                return null;
            }
            
            List<ClassicGridItem> list = new List<ClassicGridItem>();
            
            ClassicGridItem gridItem = this.m_ClassicGridItemArray[x, y];
            if (gridItem != null && !gridItem.isMatched && gridItem.itemType == type)
            {
                gridItem.isMatched = true;
                list.Add(gridItem);
                
                List<ClassicGridItem> matchList = Match(x - 1, y, type);
                if (matchList != null)
                {
                    list.AddRange(matchList);
                }
                
                matchList = Match(x + 1, y, type);
                if (matchList != null)
                {
                    list.AddRange(matchList);
                }
                
                matchList = Match(x, y - 1, type);
                if (matchList != null)
                {
                    list.AddRange(matchList);
                }
                
                matchList = Match(x, y + 1, type);
                if (matchList != null)
                {
                    list.AddRange(matchList);
                }
            }
            return list;
        }
        
        /// <summary>
        /// Ends the level when no move remains. It adds one level if the stored score reaches the
        /// table's requirement for the current level. Then it shows a tip effect on the remaining
        /// items, clears them with staggered delays and opens the result panel.
        /// </summary>
        private void OnLevelFinish()
        {
            m_IsLevelFinished = true;

            var score = TSingleton<GameDataMgr>.S.GetClassicModeData().score;
            var requiredScore = TDClassicModeLevelTable.GetData(TSingleton<GameDataMgr>.S.GetClassicModeData().level).score;
            bool isSuccess = (score >= requiredScore);
            if (isSuccess)
            {
                // The level is raised before the result panel opens, so that panel reads the new
                // level.
                TSingleton<GameDataMgr>.S.GetClassicModeData().AddLevel(1);   
            }
            
            // Clear all grid items
            for (int i = 0; i < m_GridWidth; i++)
            {
                for (int j = 0; j < m_GridHeight; j++)
                {
                    var gridItem = this.m_ClassicGridItemArray[i, j];
                    if (gridItem != null)
                    {
                        gridItem.ShowClearTipEffect();
                    }
                }
            }
    
            int count = 0;
            for (int i = 0; i < m_GridWidth; i++)
            {
                for (int j = 0; j < m_GridHeight; j++)
                {
                    // The loop counters are copied because a lambda captures the for variables
                    // themselves, not their values at this pass. Without the copies every action
                    // would clear the same cell.
                    int col = i;
                    int row = j;
        
                    var gridItem = this.m_ClassicGridItemArray[i, j];
                    if (gridItem != null)
                    {
                        Action action = () =>
                        {
                            var effectName = this.GetClearEffectNameByType(gridItem.itemType);
                            TSingleton<EffectMgr>.S.ShowEffect(effectName, gridItem.transform.position, 2);
                            
                            gridItem.Kill(true);
                            m_ClassicGridItemArray[col, row] = null;
                        };
                
                        // Remaining items vanish from 1 s onward, 0.03 s apart, after the tip
                        // effect shown above.
                        UnityExtensions.CallWithDelay(TMonoSingleton<ClassicModeMgr>.S.Mono(), action, 1f + count * 0.03f);
                
                        count++;
                    }
                }
            }
            
            TMonoSingleton<ClassicModeMgr>.S.OnLevelFinished();
            
            Action openResultPanel = () =>
            {
                if (isSuccess)
                {
                    TMonoSingleton<UIMgr>.S.OpenPanel<UIID>(UIID.ClassicModeSuccessPanel);
                }
                else
                {
                    TMonoSingleton<UIMgr>.S.OpenPanel<UIID>(UIID.ClassicModeFailPanel);
                }
            };
            
            // The result panel waits 0.5 s plus 0.1 s per remaining item. With 4 items left it
            // opens at 0.9 s, and with 20 left at 2.5 s.
            UnityExtensions.CallWithDelay(TMonoSingleton<ClassicModeMgr>.S.Mono(), openResultPanel, 0.5f + count * 0.1f);
        }

        /// <summary>
        /// Maps an item type to its clear effect name; any type not listed falls back to "blue-1".
        /// </summary>
        private string GetClearEffectNameByType(GridItemType type)
        {
            var effectName = "blue-1";
            switch (type)
            {
                case GridItemType.Yellow:
                    effectName = "yellow-1";
                    break;
                case GridItemType.Red:
                    effectName = "red-1";
                    break;
                case GridItemType.Green:
                    effectName = "green-1";
                    break;
                case GridItemType.Blue:
                    effectName = "blue-1";
                    break;
                case GridItemType.Purple:
                    effectName = "purple-1";
                    break;
                default:
                    break;
            }
            return effectName;
        }

        /// <summary>
        /// Returns count distinct values from min..max inclusive in random order. Each picked value
        /// is removed from the pool, so none repeats: for (1, 5, 3), a result could be [4, 1, 5].
        /// count must not exceed max - min + 1.
        /// </summary>
        public int[] arrayRandom(int min, int max, int count)
        {            
            List<int> source = new List<int>();
            int nMax = max - min + 1; 
            for (int i = 0; i < nMax; i++)
            {
                source.Add(i + min);
            }
            List<int> temp = new List<int>();
            System.Random ran = new System.Random();
            for (int i = 0; i < count; i++)
            {
                int index = ran.Next(0, nMax-i);      
                temp.Add(source[index]);   
                source.Remove(source[index]); 
            }
            return temp.ToArray();
        }
    }
}
