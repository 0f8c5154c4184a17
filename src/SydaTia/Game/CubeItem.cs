/*
 * A draggable piece that pairs a CubeItemData shape with a CubeItemView, whose GridItems array
 * holds one cell view per mask position. Init links the view, and SetCubeData and SetColor supply
 * the shape and colour. Refresh then shows the set cells in that colour, applies the can-put state
 * and recentres the shape. Dragging is forwarded to CubeGameProgressMgr, which receives the piece
 * itself.
 */
using System.Collections.Generic;
using Ixberex;
using UnityEngine;

namespace SydaTia.Game
{
    public class CubeItem
    {
        private CubeItemData m_Data;

        private CubeItemView m_View;

        GridItemType m_Color;

        /// <summary>
        /// Views shown by the last Refresh; ShowBomb repaints only these.
        /// </summary>
        List<CubeGridItemView> m_ShowedViews = new List<CubeGridItemView>();

        bool m_CanPut;

        bool m_Hided;

        private int m_Index;


        public CubeItemData Data
        {
            get => m_Data;
            set => m_Data = value;
        }

        public CubeItemView View
        {
            get => m_View;
            set => m_View = value;
        }

        public GridItemType Color
        {
            get => m_Color;
            set => m_Color = value;
        }

        public List<CubeGridItemView> ShowedViews
        {
            get => m_ShowedViews;
            set => m_ShowedViews = value;
        }

        public bool CanPut
        {
            get => m_CanPut;
            set => m_CanPut = value;
        }

        public bool Hided
        {
            get => m_Hided;
            set => m_Hided = value;
        }

        public int Index
        {
            get => m_Index;
            set => m_Index = value;
        }

        public void Init(CubeItemView view, int index)
        {
            m_Index = index;

            m_View = view;
            m_View.SetItem(this);
            m_View.Init();
        }

        public void SetCubeData(CubeItemData data)
        {
            m_Data = data;
        }

        public void SetColor(GridItemType c)
        {
            m_Color = c;
        }

        /// <summary>
        /// SetCubeData and SetColor must have been called first. View GridItems is indexed [row,
        /// col] like the mask, so it must cover at least Row by Col.
        /// </summary>
        public void Refresh(bool put)
        {
            HideCubeItem();
            m_ShowedViews.Clear();
            int index = 0;
            for (int v = 0; v < m_Data.Row; v++)
            {
                for (int h = 0; h < m_Data.Col; h++)
                {
                    if (m_Data.Datas[index] == 1)
                    {
                        m_View.GridItems[v, h].SetSprit(m_Color);
                        m_View.GridItems[v, h].Show();
                        m_ShowedViews.Add(m_View.GridItems[v, h]);
                    }

                    index++;
                }
            }

            // RefreshState runs after m_ShowedViews is filled, because ShowBomb only repaints the
            // views in that list.
            RefreshState(put);
            m_Hided = false;

            // The bounds start at zero, so the root's origin is always inside them. Example: cells
            // at local x 0, 1, 2 and y 0, -1 give left 0, right 2, top 0 and bottom -1, so the
            // root moves to (-1, 0.5, 0).
            float right = 0;
            float left = 0;
            float top = 0;
            float bottom = 0;
            for (int i = 0; i < m_ShowedViews.Count; i++)
            {
                if (m_ShowedViews[i].transform.localPosition.x < left)
                {
                    left = m_ShowedViews[i].transform.localPosition.x;
                }

                if (m_ShowedViews[i].transform.localPosition.x > right)
                {
                    right = m_ShowedViews[i].transform.localPosition.x;
                }

                if (m_ShowedViews[i].transform.localPosition.y < bottom)
                {
                    bottom = m_ShowedViews[i].transform.localPosition.y;
                }

                if (m_ShowedViews[i].transform.localPosition.y > top)
                {
                    top = m_ShowedViews[i].transform.localPosition.y;
                }
            }

            m_View.GridItemRoot.localPosition = new Vector3(-(right - left) * 0.5f, (top - bottom) * 0.5f, 0);
        }

        public void RefreshState(bool canput)
        {
            m_CanPut = canput;
            // A piece that cannot be placed shows the bomb sprite and draws every shown cell as
            // Boom. Passing true restores its colour.
            ShowBomb(!m_CanPut);
        }

        public void ShowBomb(bool show)
        {
            m_View.BombSprite.enabled = show;
            for (int i = 0; i < m_ShowedViews.Count; i++)
            {
                if (show)
                {
                    m_ShowedViews[i].SetSprit(GridItemType.Boom);
                }
                else
                {
                    m_ShowedViews[i].SetSprit(m_Color);
                }
            }
        }

        public void ShowBombEffect()
        {
        }

        public void HideCubeItem()
        {
            m_Hided = true;
            m_View.HideAll();
            // Resets the offset that Refresh applied.
            m_View.GridItemRoot.localPosition = Vector3.zero;
        }

        public void OnSelected()
        {
        }

        public void OnUnSelected()
        {
            m_View.DoOnPoniterUp();
        }

        public void OnDraging(Vector3 position)
        {
            TMonoSingleton<CubeGameProgressMgr>.S.OnCubeItemDraging(this);
        }
    }
}
