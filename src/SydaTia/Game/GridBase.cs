/*
 * Abstract board of width by height cells. The constructor stores the size and the match checker,
 * then calls the virtual Init, which allocates the GridItem array indexed [width, height]. Because
 * Init runs from the base constructor, an override runs before the derived constructor's body.
 */
using UnityEngine;

namespace SydaTia.Game
{
    public abstract class GridBase
    {
        public enum State { IDLE, CLEARING, DROPPING, DEAD }

        protected int m_GridWidth;
        protected int m_GridHeight;

        protected State m_State;

        protected IMatchChecker m_MatchChecker;

        protected GridItem[,] m_GridItemArray;

        public GridItem[,] GridItemArray { get => m_GridItemArray; set => m_GridItemArray = value; }

        public GridBase(int width, int height, IMatchChecker matchChecker)
        {

            m_GridWidth = width;
            m_GridHeight = height;
            m_MatchChecker = matchChecker;
            Init();
        }



        protected virtual void Init()
        {
            InitGridItemArray();
            
        }

        protected virtual void InitGridItemArray()
        {
            m_GridItemArray = new GridItem[m_GridWidth, m_GridHeight];
        }
    }
}
