/*
 * One row of the rank list, showing a medal for the top three places, the rank number for the
 * rest, and the player's name and value or a placeholder.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Ixberex
{
    public class CreditRankItemBase : IUListItemView
    {
        [SerializeField]
        Image m_ImgIcon;
        [SerializeField]
        Text m_TxtRank;
        [SerializeField]
        Text m_TxtName;
        [SerializeField]
        Text m_TxtValue;

        public void SetItem(AbstractPanel panel, int id, CreditRankPanel.RankData data)
        {
            // Id is the zero-based place: 0 to 2 get the first-to-third medal sprites and every
            // later place gets the plain background.
            switch (id)
            {
                case 0:
                    m_ImgIcon.sprite = panel.FindSprite("rank1");
                    break;
                case 1:
                    m_ImgIcon.sprite = panel.FindSprite("rank2");
                    break;
                case 2:
                    m_ImgIcon.sprite = panel.FindSprite("rank3");
                    break;
                default:
                    m_ImgIcon.sprite = panel.FindSprite("rank_bg");
                    break;
            }
            m_ImgIcon.SetNativeSize();
            m_TxtRank.text = (id + 1).ToString();

            // The number is hidden for the top three, where the medal stands in; id 5 shows "6"
            // over the plain background.
            m_TxtRank.gameObject.SetActive(id > 2);
            if (data != null)
            {
                // Swaps one fixed label substring in the player name for another before showing
                // it.
                m_TxtName.text = data.name.Replace("游客", "用户");
                m_TxtValue.text = data.value;
            }
            else
            {
                // Null data means nobody holds this place yet; a placeholder name and a value of 0
                // are shown.
                m_TxtName.text = "虚位以待";
                m_TxtValue.text = "0";
            }
        }
    }
}
