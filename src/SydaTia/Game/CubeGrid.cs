/*
 * Builds and queries the board for the cube-dropping mode. InitGridItemArray clones one
 * CubeGridItem per cell, lays the cells out from GridBoard.S settings and records the board's
 * world-space corners. CheckPosInGrid and CalcIndexByPos later use those corners to turn a world
 * point into a cell index. The other methods fill, preview and clear cells by array index, and
 * test whether lines or a CubeItem shape still fit. SetGridItemObj and SetGridRoot must be called
 * before InitGrid, and every cell method assumes the array has been built.
 */
using System.Collections;
using System.Collections.Generic;
using Ixberex;
using UnityEngine;

namespace SydaTia.Game
{
    public class CubeGrid : GridBase
    {
        /// <summary>
        /// Prefab cloned for every cell. While it is null, InitGridItemArray logs an error and
        /// builds nothing.
        /// </summary>
        GameObject m_ItemObj;

        Transform m_GridRoot;

        /// <summary>
        /// Cells given a fade preview by ShowFade, each listed at most once. This class only adds
        /// to it, so emptying it is left to whoever hides the previews.
        /// </summary>
        private List<CubeGridItem> m_CurShowFadeItems = new List<CubeGridItem>();

        public List<CubeGridItem> CurShowFadeItems
        {
            get => m_CurShowFadeItems;
            set => m_CurShowFadeItems = value;
        }

        /// <summary>
        /// Cells filled through FillInItem. ClearRowCol and ClearGridItem remove cleared cells, and
        /// ClearAll empties the list.
        /// </summary>
        private List<CubeGridItem> m_CurFilledItems = new List<CubeGridItem>();

        public List<CubeGridItem> CurFilledItems
        {
            get => m_CurFilledItems;
            set => m_CurFilledItems = value;
        }

        /// <summary>
        /// World-space outer corners of the board, set while the cells are built. CheckPosInGrid
        /// tests against both of them, and CalcIndexByPos measures from the top-left one.
        /// </summary>
        Vector3 m_LeftTopPos;
        Vector3 m_RightBottomPos;
        /// <summary>
        /// Board width and height in world units, derived from the two corners; CalcIndexByPos
        /// divides them by the cell counts to get one cell's size.
        /// </summary>
        float m_W;
        float m_H;

        public CubeGrid(int width, int height, IMatchChecker matchChecker) : base(width, height, matchChecker)
        {
        }

        protected override void Init()
        {
            
        }

        public int GetRow()
        {
            return m_GridWidth;
        }

        public int GetCol()
        {
            return m_GridHeight;
        }

        public void SetGridRoot(Transform root)
        {
            m_GridRoot = root;
        }

        public void SetGridItemObj(GameObject obj)
        {
            m_ItemObj = obj;
        }

        public void InitGrid()
        {
            InitGridItemArray();
        }

        protected override void InitGridItemArray()
        {
            if (m_ItemObj == null)
            {
                Log.e("item cant be null !!!");
                return;
            }

            m_GridItemArray = new GridItem[m_GridWidth, m_GridHeight];

            for (int j = 0; j < m_GridWidth; j++)
            {
                for (int i = 0; i < m_GridHeight; i++)
                {
                    // Passing false for worldPositionStays keeps the prefab's local transform
                    // relative to m_GridRoot.
                    GameObject go = GameObject.Instantiate(m_ItemObj, m_GridRoot, false);
                    CubeGridItem item = go.GetComponent<CubeGridItem>();
                    item.posX = j;
                    item.posY = i;
                    // The first index j moves a cell down and the second index i moves it right.
                    // With itemSize 1 and interval 0.1, cell [2, 3] sits at starPos + (3.3, -2.2,
                    // 0).
                    Vector3 pos = GridBoard.S.starPos +
                                  new Vector3((GridBoard.S.itemSize + GridBoard.S.interval) * i,
                                      -(GridBoard.S.itemSize + GridBoard.S.interval) * j, 0);
                    item.Init(j, i);
                    item.SetPosition(pos);
                    m_GridItemArray[j, i] = item;
                    // Cell [0, 0] gives the top-left corner, pushed half an item up and left. Cell
                    // [7, 7] gives the bottom-right corner, pushed half an item down and right.
                    // m_RightBottomPos is assigned only when both loops reach index 7.
                    if (j == 0 && i == 0)
                    {
                        m_LeftTopPos = GridBoard.S.gridRoot.TransformPoint(pos) +
                                       0.5f * new Vector3(-GridBoard.S.itemSize, GridBoard.S.itemSize, 0);
                    }
                    else if (j == 7 && i == 7)
                    {
                        m_RightBottomPos = GridBoard.S.gridRoot.TransformPoint(pos) +
                                           0.5f * new Vector3(GridBoard.S.itemSize, -GridBoard.S.itemSize, 0);
                    }
                }
            }

            // With corners at x -4 and 4 and y 4 and -4, m_W and m_H are both 8.
            m_W = m_RightBottomPos.x - m_LeftTopPos.x;
            m_H = m_LeftTopPos.y - m_RightBottomPos.y;
        }

        /// <summary>
        /// Maps a world position to a cell in two steps. It first estimates the cell from the
        /// position's offset inside the board rectangle, then moves to whichever of that cell and
        /// its four neighbours has the nearest centre. i is the first array index, counted down
        /// from the top edge, and j is the second, counted right from the left edge.
        /// </summary>
        public void CalcIndexByPos(Vector3 pos, ref int i, ref int j)
        {
            // A position that passes CheckPosInGrid gives X and Y of zero or more, so the floored
            // indices are not negative.
            float X = pos.x - m_LeftTopPos.x;
            float Y = m_LeftTopPos.y - pos.y;
            // Each offset is divided by one cell's share of the board, floored, then capped at 7.
            // With m_H 8 over 8 rows, Y = 3.4 gives i = 3, and Y = 8 on the bottom edge gives 8,
            // which is capped to 7.
            i = Mathf.Min(Mathf.FloorToInt(Y / (m_H / m_GridHeight)), 7);
            j = Mathf.Min(Mathf.FloorToInt(X / (m_W / m_GridWidth)), 7);

            float sqrMagnitude = Vector3.SqrMagnitude(pos - m_GridItemArray[i, j].transform.position);

            NORNERO.Channel.Utils.Log("CubeGrid CalcIndexByPos0");

            // Neighbour indices are clamped into 0..7, so on an edge a neighbour can be the cell
            // itself and then never wins a strict less-than test. targetTop is i + 1, one step
            // further along the first index.
            int targetTop = Mathf.Min(i + 1, 7);
            int targetBottom = Mathf.Max(i - 1, 0);
            int targetLeft = Mathf.Max(j - 1, 0);
            int targetRight = Mathf.Min(j + 1, 7);

            try
            {
                float sqrMagnitudeRight =
                    Vector3.SqrMagnitude(pos - m_GridItemArray[i, targetRight].transform.position);
                float sqrMagnitudeLeft = Vector3.SqrMagnitude(pos - m_GridItemArray[i, targetLeft].transform.position);
                float sqrMagnitudeBottom =
                    Vector3.SqrMagnitude(pos - m_GridItemArray[targetBottom, j].transform.position);
                float sqrMagnitudeTop = Vector3.SqrMagnitude(pos - m_GridItemArray[targetTop, j].transform.position);

                NORNERO.Channel.Utils.Log("CubeGrid CalcIndexByPos4");

                // Each test compares against the best distance so far, so a tie keeps the earlier
                // candidate. Because i and j are replaced separately, a horizontal win followed by
                // a closer vertical candidate yields a cell that combines both moves.
                if (sqrMagnitudeRight < sqrMagnitude)
                {
                    sqrMagnitude = sqrMagnitudeRight;
                    j = targetRight;
                }

                if (sqrMagnitudeLeft < sqrMagnitude)
                {
                    sqrMagnitude = sqrMagnitudeLeft;
                    j = targetLeft;
                }

                if (sqrMagnitudeBottom < sqrMagnitude)
                {
                    sqrMagnitude = sqrMagnitudeBottom;
                    i = targetBottom;
                }

                if (sqrMagnitudeTop < sqrMagnitude)
                {
                    i = targetTop;
                }
            }
            catch (System.Exception)
            {
                // If any lookup throws, the result falls back to the clamped index one step
                // further along both dimensions.
                j = targetRight;
                i = targetTop;
            }
        }

        /// <summary>
        /// Both bounds are inclusive, so a point lying exactly on the board's border counts as
        /// inside.
        /// </summary>
        public bool CheckPosInGrid(Vector3 position)
        {
            bool xRet = position.x >= m_LeftTopPos.x && position.x <= m_RightBottomPos.x;
            bool yRet = position.y >= m_RightBottomPos.y && position.y <= m_LeftTopPos.y;

            return xRet && yRet;
        }

        public bool CheckFilled(int row, int col)
        {
            return ((CubeGridItem) m_GridItemArray[row, col]).IsFilled();
        }

        /// <summary>
        /// The cell is listed even when it is already filled; in that case ShowFadeImg leaves its
        /// look unchanged.
        /// </summary>
        public void ShowFade(int row, int col, GridItemType c)
        {
            var item = ((CubeGridItem) m_GridItemArray[row, col]);
            if (!m_CurShowFadeItems.Contains(item))
            {
                m_CurShowFadeItems.Add(item);
            }

            item.ShowFadeImg(true, c);
        }

        /// <summary>
        /// A filled cell is left as it is and an error is logged. The Contains check keeps the list
        /// free of duplicates.
        /// </summary>
        public void FillInItem(int row, int col, GridItemType c)
        {
            var item = ((CubeGridItem) m_GridItemArray[row, col]);
            if (item.IsFilled())
            {
                Log.e("has filled !!!");
                return;
            }

            item.OnFilled(c);
            if (!m_CurFilledItems.Contains(item))
            {
                m_CurFilledItems.Add(item);
            }
        }

        public bool CheckRowCanClear(int row)
        {
            for (int i = 0; i < m_GridWidth; i++)
            {
                if (!((CubeGridItem) m_GridItemArray[row, i]).IsFilled())
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Like CheckRowCanClear, but a cell showing a fade preview also counts. This tells whether
        /// dropping the previewed piece would complete the row.
        /// </summary>
        public bool CheckRowCanClearWithCube(int row)
        {
            for (int i = 0; i < m_GridWidth; i++)
            {
                if (!((CubeGridItem) m_GridItemArray[row, i]).IsFilled() &&
                    !((CubeGridItem) m_GridItemArray[row, i]).FilledFade)
                {
                    return false;
                }
            }

            return true;
        }

        public bool CheckColCanClear(int col)
        {
            for (int i = 0; i < m_GridHeight; i++)
            {
                if (!((CubeGridItem) m_GridItemArray[i, col]).IsFilled())
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Column counterpart of CheckRowCanClearWithCube: it walks the first index while the
        /// column stays fixed.
        /// </summary>
        public bool CheckColCanClearWithCube(int col)
        {
            for (int i = 0; i < m_GridWidth; i++)
            {
                if (!((CubeGridItem) m_GridItemArray[i, col]).IsFilled() &&
                    !((CubeGridItem) m_GridItemArray[i, col]).FilledFade)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// OnClear acts only on filled cells. The filled list is emptied afterwards, but the fade
        /// list is left as it is.
        /// </summary>
        public void ClearAll()
        {
            for (int i = 0; i < m_GridHeight; i++)
            {
                for (int j = 0; j < m_GridWidth; j++)
                {
                    ((CubeGridItem) m_GridItemArray[i, j]).OnClear();
                }
            }

            m_CurFilledItems.Clear();
        }

        /// <summary>
        /// This is a coroutine, so it must be run through StartCoroutine; the sound plays once, at
        /// the start.
        /// </summary>
        public IEnumerator ClearRowCol(int[] rows, int[] cols)
        {
            TMonoSingleton<AudioMgr>.S.PlaySoundShoot("clear_5");
            // Step i clears position i in every listed row and column, then waits 0.02 seconds, so
            // all lines clear together as one sweep. Cells where a listed row and column cross are
            // visited twice, and the second OnClear does nothing because the cell is no longer
            // filled.
            for (int i = 0; i < m_GridWidth; i++)
            {
                for (int j = 0; j < rows.Length; j++)
                {
                    ((CubeGridItem) m_GridItemArray[rows[j], i]).OnClear();
                    if (m_CurFilledItems.Contains(((CubeGridItem) m_GridItemArray[rows[j], i])))
                    {
                        m_CurFilledItems.Remove(((CubeGridItem) m_GridItemArray[rows[j], i]));
                    }
                }

                for (int j = 0; j < cols.Length; j++)
                {
                    ((CubeGridItem) m_GridItemArray[i, cols[j]]).OnClear();
                    if (m_CurFilledItems.Contains(((CubeGridItem) m_GridItemArray[i, cols[j]])))
                    {
                        m_CurFilledItems.Remove(((CubeGridItem) m_GridItemArray[i, cols[j]]));
                    }
                }

                yield return new WaitForSeconds(0.02f);
            }
        }

        /// <summary>
        /// Single-cell form of one ClearRowCol step, with no sound and no delay.
        /// </summary>
        public void ClearGridItem(int row, int col)
        {
            ((CubeGridItem) m_GridItemArray[row, col]).OnClear();
            if (m_CurFilledItems.Contains(((CubeGridItem) m_GridItemArray[row, col])))
            {
                m_CurFilledItems.Remove(((CubeGridItem) m_GridItemArray[row, col]));
            }
        }

        /// <summary>
        /// Returns true as soon as one empty anchor cell can take the shape. The shape is read from
        /// item.Data as a Row by Col mask stored in row-major order.
        /// </summary>
        public bool CheckCubeItemCanPutIn(CubeItem item)
        {
            bool ret = false;
            // Anchors run only over positions where a Row by Col box starting at [v, h] stays
            // inside the array.
            for (int v = 0; v < m_GridWidth - item.Data.Row + 1; v++)
            {
                for (int h = 0; h < m_GridHeight - item.Data.Col + 1; h++)
                {
                    if (!((CubeGridItem) m_GridItemArray[v, h]).IsFilled())
                    {
                        ret = true;
                        bool skip = false;
                        int index = 0;
                        // mStart is the mask column of the first set entry in row-major order. The
                        // shape is shifted left by that amount so this entry lands on the anchor.
                        // Example: a 2 by 2 mask 0,1,1,1 gives mStart 1, so anchor [v, h] checks
                        // [v, h], [v+1, h-1] and [v+1, h].
                        int mStart = -1;
                        for (int i = 0; i < item.Data.Row && !skip; i++)
                        {
                            for (int j = 0; j < item.Data.Col; j++)
                            {
                                if (item.Data.Datas[index] == 1)
                                {
                                    if (mStart < 0)
                                    {
                                        mStart = j;
                                    }

                                    // When h is below mStart, the shift would reach a negative
                                    // column, so the anchor is skipped.
                                    if (h < mStart)
                                    {
                                        skip = true;
                                        break;
                                    }

                                    // ret becomes false at the first occupied target cell and
                                    // stays false for this anchor.
                                    ret &= !((CubeGridItem) m_GridItemArray[v + i, h + j - mStart]).IsFilled();
                                }

                                if (!ret)
                                {
                                    skip = true;
                                    break;
                                }

                                index++;
                            }
                        }

                        // ret is reset to true for each anchor, so reaching this point without
                        // skip means every set entry found an empty cell.
                        if (!skip && ret)
                        {
                            return true;
                        }
                    }
                }
            }

            // This is reached only after every anchor is rejected.
            return false;
        }
    }
}
