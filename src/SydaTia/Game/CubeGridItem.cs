/*
 * Represents one board cell and switches its sibling CubeGridItemView between an empty, a preview
 * and a filled look. GridItemData holds the cell's indices, filled flag and colour. OnFilled and
 * OnClear pass that same data object to the cube-mode data held by GameDataMgr. Init must run
 * before any other method, because the view and the data are null until then.
 */
using System;
using Ixberex;
using UnityEngine;

namespace SydaTia.Game
{
    [Serializable]
    public class GridItemData
    {
        public int colIndex;
        public int rowIndex;
        public bool filled;
        public GridItemType color;
    }

    public class CubeGridItem : GridItem
    {
        GridItemData m_ItemData;

        CubeGridItemView m_View;

        /// <summary>
        /// True while a translucent drop preview is drawn on this empty cell. It makes repeated
        /// show or hide calls do nothing, and ShowCanClearImg skips repainting while it is set.
        /// </summary>
        private bool m_FilledFade;

        public bool FilledFade
        {
            get => m_FilledFade;
            set => m_FilledFade = value;
        }

        public GridItemData ItemData
        {
            get => m_ItemData;
            set => m_ItemData = value;
        }

        public CubeGridItemView View
        {
            get => m_View;
            set => m_View = value;
        }

        public CubeGridItem(int width, int height, GameObject go, GridItemType itemType) :
            base(width, height, go, itemType)
        {
        }

        public void Init(int row, int col)
        {
            m_View = GetComponent<CubeGridItemView>();
            m_View.SetSprit(GridItemType.Black);
            m_ItemData = new GridItemData();
            m_ItemData.rowIndex = row;
            m_ItemData.colIndex = col;
            m_ItemData.filled = false;
        }

        public bool IsFilled()
        {
            return m_ItemData.filled;
        }

        public int RowIndex()
        {
            return m_ItemData.rowIndex;
        }

        public int ColIndex()
        {
            return m_ItemData.colIndex;
        }

        /// <summary>
        /// Only filled cells react. Showing draws colour c, and hiding restores the stored colour.
        /// </summary>
        public void ShowCanClearImg(bool show, GridItemType c = GridItemType.None)
        {
            if (!m_ItemData.filled)
            {
                return;
            }

            if (show)
            {
                if (!m_FilledFade)
                {
                    m_View.SetSprit(c);
                }
            }
            else
            {
                m_View.SetSprit(m_ItemData.color);
            }
        }

        public void ShowFadeImg(bool show, GridItemType c = GridItemType.None)
        {
            if (m_ItemData.filled)
            {
                return;
            }

            if (show)
            {
                if (m_FilledFade)
                {
                    return;
                }

                m_FilledFade = true;
                m_View.SetSprit(c);
                // The 0.6 alpha marks the preview; the hide branch restores full alpha.
                m_View.Sprite.color = new Color(1, 1, 1, 0.6f);
            }
            else
            {
                if (!m_FilledFade)
                {
                    return;
                }

                m_FilledFade = false;
                m_View.SetSprit(GridItemType.Black);
                m_View.Sprite.color = new Color(1, 1, 1, 1);
            }
        }

        public void ChangeColor(GridItemType c)
        {
            m_ItemData.color = c;
            m_View.SetSprit(c);
        }

        /// <summary>
        /// ShowFadeImg(false) runs before the filled flag is set. Once the cell is filled it would
        /// return early and leave the 0.6 alpha in place.
        /// </summary>
        public void OnFilled(GridItemType c)
        {
            if (!m_ItemData.filled)
            {
                ShowFadeImg(false);
                ShowCanClearImg(false);
                m_View.SetSprit(c);
                m_ItemData.color = c;
                m_ItemData.filled = true;

                TSingleton<GameDataMgr>.S.GetCubeModeData().AddFilledItem(m_ItemData);
            }
        }

        public void OnClear()
        {
            if (m_ItemData.filled)
            {
                // The effect name is "cube_" plus the colour's enum name, for example "cube_Red".
                // It is read before the colour is reset to Black.
                TSingleton<EffectMgr>.S.ShowEffect("cube_" + m_ItemData.color, transform.position, 1);
                ShowFadeImg(false);
                m_View.SetSprit(GridItemType.Black);
                m_ItemData.color = GridItemType.Black;
                m_ItemData.filled = false;

                TSingleton<GameDataMgr>.S.GetCubeModeData().RemoveFilledItem(m_ItemData);
            }
        }
    }
}
