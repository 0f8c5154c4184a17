/*
 * Lets the player pick a new type for one classic-mode grid item. Show lists types 1 to 5, leaving
 * out the item's current type, and puts each listed type's sprite on the buttons in order. A
 * button click applies its type and sprite to the item. That click and the close button both clear
 * the click-to-change flag on the classic mode manager and hide the picker.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Ixberex;

namespace SydaTia.Game
{
    public class SelectGridItem : MonoBehaviour
    {
        [SerializeField]
        private Button m_CloseBtn;

        [SerializeField]
        private List<Button> m_BtnList = new List<Button>();
        private List<GridItemType> m_TypeList = new List<GridItemType>();

        private ClassicGridItem m_SelectedGridItem;

        private void Awake()
        {
            for(int i = 0; i < m_BtnList.Count; ++i)
            {
                // Copies the loop index so each listener keeps its own button index instead of
                // sharing the loop variable.
                var tempIndex = i;

                m_BtnList[i].onClick.AddListener(() => 
                {

                    // Button i maps to the i-th type listed by the most recent Show.
                    GridItemType type = m_TypeList[tempIndex];
                    Sprite sprite = GetGridItemSprite(type);

                    m_SelectedGridItem.ChangeType(type, sprite);

                    TMonoSingleton<ClassicModeMgr>.S.IsUsingClickToChangeProp = false;

                    Hide();
                });
            }

            m_CloseBtn.onClick.AddListener(() => {
                TMonoSingleton<ClassicModeMgr>.S.IsUsingClickToChangeProp = false;

                Hide();
            });
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public void Show(ClassicGridItem item)
        {
            gameObject.SetActive(true);

            m_SelectedGridItem = item;

            m_TypeList.Clear();

            // For an item of type 3 the list becomes 1, 2, 4, 5 on buttons 0 to 3; an item whose
            // type is outside 1 to 5 fills five buttons.
            for(int i = 1; i <= 5; ++i)
            {
                GridItemType type = (GridItemType)i;
                if (type != m_SelectedGridItem.itemType)
                {
                    m_TypeList.Add(type);

                    ResetButtonSprite(m_BtnList[m_TypeList.Count - 1], type);
                }
            }
        }

        private void ResetButtonSprite(Button btn, GridItemType type)
        {
            Sprite sprite = GetGridItemSprite(type);
            btn.GetComponent<Image>().sprite = sprite;
        }

        private Sprite GetGridItemSprite(GridItemType type)
        {
            // Searches the first five prefabs for one whose item type matches and returns that
            // prefab's sprite renderer sprite, or null if none matches.
            for(int i = 1; i <= 5; ++i)
            {
                GameObject prefabItem = TMonoSingleton<ClassicModeMgr>.S.itemPrefabList[i - 1];
                if(prefabItem.GetComponent<ClassicGridItem>().itemType == type)
                {
                    return prefabItem.GetComponent<SpriteRenderer>().sprite;
                }
            }
            return null;
        }
    }
}
