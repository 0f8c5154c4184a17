/*
 * Draggable view of one block piece. Init records the resting position and builds a hidden 5x5
 * grid of cell views from the loaded cell prefab. SetItem binds the CubeItem and must run before
 * any input, because every pointer handler reads m_Item. Pressing the piece lifts the view and
 * reports the selection to CubeGameProgressMgr. Dragging moves the view and forwards the touch
 * point to the item, and releasing reports the deselection. DoOnPoniterUp returns the view to its
 * resting position and scale. The three handlers do nothing once the game is over.
 */
using Ixberex;
using UnityEngine;
using UnityEngine.EventSystems;


namespace SydaTia.Game
{
    public class CubeItemView : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
    {
        [SerializeField]
        private Vector3 m_StartPos;

        [SerializeField]
        private float m_Interval;

        [SerializeField]
        private float m_ItemSize;

        [SerializeField]
        private float m_Scale;

        [SerializeField]
        private Transform m_GridItemRoot;
        [SerializeField]
        private CubeGridItemView[,] m_GridItems;
        [SerializeField]
        private SpriteRenderer m_BombSprite;
        private CubeItem m_Item;

        public CubeGridItemView[,] GridItems { get => m_GridItems; set => m_GridItems = value; }
        public Transform GridItemRoot { get => m_GridItemRoot; set => m_GridItemRoot = value; }
        public SpriteRenderer BombSprite { get => m_BombSprite; set => m_BombSprite = value; }

        public void Init()
        {
            m_StartPos = transform.position;
            m_GridItems = new CubeGridItemView[5, 5];
            for (int i = 0; i < 5; i++)
            {
                for (int j = 0; j < 5; j++)
                {
                    var obj = Instantiate(CubeGameAssetLoaderMgr.S.cubeItemLoader.m_LoadHandler.Result, m_GridItemRoot, false);


                    // Row i steps down and column j steps right from the root; for example, size 1
                    // and interval 0.1 put cell [2, 3] at (3.3, -2.2).
                    var pos = new Vector3((m_ItemSize + m_Interval) * j, -(m_ItemSize + m_Interval) * i, 0);
                    obj.transform.localPosition = pos;
                    var gridItem = obj.GetComponent<CubeGridItemView>();
                    gridItem.SetSprit(GridItemType.None);
                    gridItem.Hide();

                    m_GridItems[i, j] = gridItem;
                }
            }
        }

        public void SetItem(CubeItem item)
        {
            m_Item = item;
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (CubeGameProgressMgr.S.GameOver)
            {
                return;
            }

            if (!m_Item.CanPut)
            {
                return;
            }

            var pos = Camera.main.ScreenToWorldPoint(eventData.position);
            pos.z = 0;
            // The view is drawn 3 units above the touch, but OnDraging receives the unshifted
            // point.
            transform.position = pos + Vector3.up * 3;
            m_Item.OnDraging(pos);
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if (CubeGameProgressMgr.S.GameOver)
            {
                return;
            }

            AudioMgr.S.PlaySoundShoot("default_Btn");
            Log.i("poniter down " + name+ "/"+eventData.position);
            if (!m_Item.CanPut)
            {
                // A piece that cannot be placed opens the P_ReAdverTip panel with its index on
                // press instead of being picked up.
                UIMgr.S.OpenPanel(UIID.P_ReAdverTip,m_Item.Index);
                return;
            }
            var pos = Camera.main.ScreenToWorldPoint(eventData.position);
            pos.z = 0;
            transform.position = pos + Vector3.up * 3;
            // The piece is picked up at scale 1, and DoOnPoniterUp restores m_Scale.
            transform.localScale = Vector3.one;
            CubeGameProgressMgr.S.OnCubeItemSelected(m_Item);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (CubeGameProgressMgr.S.GameOver)
            {
                return;
            }

            if (!m_Item.CanPut)
            {
                return;
            }

            Log.i("poniter up " + name + "/" + eventData.position);

            // Position and scale are not reset here; only DoOnPoniterUp does that.
            CubeGameProgressMgr.S.OnCubeItemUnSelected(m_Item);
        }

        public void DoOnPoniterUp()
        {
            transform.position = m_StartPos;
            transform.localScale = Vector3.one* m_Scale;
        }

        public void HideAll()
        {
            for (int i = 0; i < 5; i++)
            {
                for (int j = 0; j < 5; j++)
                {
                    m_GridItems[i, j].Hide();
                }
            }
        }
    }
}
