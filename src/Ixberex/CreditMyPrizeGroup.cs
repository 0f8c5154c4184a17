/*
 * Prize showcase that initialises each child prize item from the prize table and opens the address
 * panel from its button.
 */
using SydaTia.Game;
using UnityEngine;
using UnityEngine.UI;

namespace Ixberex
{
	public class CreditMyPrizeGroup : MonoBehaviour
	{
		public CreditActPrizeItemBase[] m_PrizeItemArray;
		[SerializeField]
		public Button m_BtnAddress;
		public void Init()
		{
			m_PrizeItemArray = GetComponentsInChildren<CreditActPrizeItemBase>();
			for (int i = 0; i < m_PrizeItemArray.Length; i++)
			{
				// The i-th child found gets the i-th prize row's id, so the table needs at least
				// as many rows as there are child items.
				m_PrizeItemArray[i].InitItem(TDCreditPrizeTable.dataList[i].id);
			}
			m_BtnAddress.onClick.AddListener(OnClickAddress);
		}

		void OnClickAddress()
		{
			TMonoSingleton<UIMgr>.S.OpenPanel(CreditUI.CreditPrizeAddressPanel);
		}
	}
}
