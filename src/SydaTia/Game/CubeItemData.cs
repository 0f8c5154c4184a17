/*
 * Serialized shape of a piece: a Row by Col grid flattened row-major into Datas, where 1 marks a
 * cell. CubeItem.Refresh and CubeGrid.CheckCubeItemCanPutIn both read Row times Col entries, so
 * Datas needs at least that many.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SydaTia.Game
{
    [System.Serializable]
    public class CubeItemData
    {
        [SerializeField]
        private CubeType m_CubeType;

        [SerializeField]
        private int m_Col;

        [SerializeField]
        private int m_Row;

        [SerializeField]
        private List<int> m_Datas;

        public CubeType CubeType
        {
            get => m_CubeType;
            set => m_CubeType = value;
        }

        public int Col
        {
            get => m_Col;
            set => m_Col = value;
        }

        public int Row
        {
            get => m_Row;
            set => m_Row = value;
        }

        public List<int> Datas
        {
            get => m_Datas;
            set => m_Datas = value;
        }
    }
}
