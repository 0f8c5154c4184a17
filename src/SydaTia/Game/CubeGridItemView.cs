/*
 * Draws one cell, either on the board or inside a piece. SetSprit picks a sprite from the
 * inspector-assigned array by GridItemType, and Show and Hide switch drawing and the 2D collider
 * together.
 */
using UnityEngine;

namespace SydaTia.Game
{
    public class CubeGridItemView : MonoBehaviour
    {
        [SerializeField] private SpriteRenderer m_Sprite;

        [SerializeField] private Collider2D m_Collider2D;

        /// <summary>
        /// Must hold at least 8 sprites, in the order Yellow, Red, Green, Blue, Cyan, Purple,
        /// Black, Boom, to match the indices used below.
        /// </summary>
        [SerializeField] Sprite[] m_Sprites;

        public SpriteRenderer Sprite
        {
            get => m_Sprite;
            set => m_Sprite = value;
        }

        public void SetSprit(GridItemType color)
        {
            switch (color)
            {
                // None removes the sprite. A value with no case leaves the current sprite in
                // place.
                case GridItemType.None:
                    m_Sprite.sprite = null;
                    break;
                case GridItemType.Yellow:
                    m_Sprite.sprite = m_Sprites[0];
                    break;
                case GridItemType.Red:
                    m_Sprite.sprite = m_Sprites[1];
                    break;
                case GridItemType.Green:
                    m_Sprite.sprite = m_Sprites[2];
                    break;
                case GridItemType.Blue:
                    m_Sprite.sprite = m_Sprites[3];
                    break;
                case GridItemType.Cyan:
                    m_Sprite.sprite = m_Sprites[4];
                    break;
                case GridItemType.Purple:
                    m_Sprite.sprite = m_Sprites[5];
                    break;
                case GridItemType.Black:
                    m_Sprite.sprite = m_Sprites[6];
                    break;
                case GridItemType.Boom:
                    m_Sprite.sprite = m_Sprites[7];
                    break;
            }
        }


        public void Show()
        {
            m_Sprite.enabled = true;
            m_Collider2D.enabled = true;
        }

        /// <summary>
        /// Disabling the collider as well keeps a hidden cell out of 2D physics queries, not just
        /// out of sight.
        /// </summary>
        public void Hide()
        {
            m_Sprite.enabled = false;
            m_Collider2D.enabled = false;
        }
    }
}
