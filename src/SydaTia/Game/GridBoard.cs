/*
 * Scene singleton holding the board root transform, start position, cell spacing and cell size.
 */
using UnityEngine;
using Ixberex;

namespace SydaTia.Game
{
    public class GridBoard : TMonoSingleton<GridBoard>
    {
        public Transform gridRoot;



        public Vector3 starPos;
        public float interval;
        public float itemSize;
    }
}
