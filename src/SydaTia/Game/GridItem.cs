/*
 * One board cell: it stores grid coordinates, which stay -1 until set, and an item type, and it
 * places itself by local position.
 */
using UnityEngine;
using DG.Tweening;
using Ixberex;
namespace SydaTia.Game
{
    public class GridItem : MonoBehaviour
    {
        public int posX = -1;
        public int posY = -1;
        public GridItemType itemType;
        public GridItem(int x, int y, GridItemType itemType)
        {
            this.posX = x;
            this.posY = y;
            this.itemType = itemType;
        }

        public GridItem(int x, int y, GameObject go, GridItemType itemType)
        {
            this.posX = x;
            this.posY = y;
            this.itemType = itemType;
        }
        /// <summary>
        /// Uses localPosition, so pos is relative to the parent transform.
        /// </summary>
        public void SetPosition(Vector3 pos)
        {
            this.transform.localPosition = pos;
        }
    }
}
