/*
 * Scene singleton holding the inspector-assigned array of CubeItemView slots, exposed for reading
 * or replacement.
 */
using Ixberex;
using UnityEngine;

namespace SydaTia.Game
{
    public class CubeItemRoot : TMonoSingleton<CubeItemRoot>
    {
        [SerializeField]
        private CubeItemView[] m_CubeItemViews;
        public CubeItemView[] CubeItemViews { get => m_CubeItemViews; set => m_CubeItemViews = value; }


    }
}
