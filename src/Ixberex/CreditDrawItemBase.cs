/*
 * One cell of the jackpot board, showing the icon and description of its table row. In test mode
 * it listens for CreditRefreshDrawTestDatas, counts how often its own id was drawn, and shows the
 * saved chip totals for its reward type.
 */
using SydaTia.Game;
using UnityEngine;
using UnityEngine.UI;

namespace Ixberex
{
    public class CreditDrawItemBase : MonoBehaviour
    {
        [SerializeField]
        Image m_ImgIcon;
        [SerializeField]
        Text m_TxtDes;

        TDCreditJackpotItem m_Conf;
		//test
		[SerializeField]
		private GameObject testRoot;
		[SerializeField]
		Text m_TextCount;
		[SerializeField]
		Text m_TextCurTime;
		[SerializeField]
		Text m_TextSaveTime;

		int m_CurDrawTime;

		/// <summary>
		/// The row id passed in is also this cell's board position, as assigned by the draw group.
		/// </summary>
		public void Init(AbstractPanel panel, int _rwdId,bool _isTest = false)
		{
			m_Conf = TDCreditJackpotItemTable.GetData(_rwdId);
			m_ImgIcon.sprite = panel.FindSprite(m_Conf.rwdIcon);
			m_TxtDes.text = m_Conf.des;
			m_ImgIcon.SetNativeSize();
			CheckSetTest(_isTest);
		}

		public TDCreditJackpotItem GetData()
        {
			return m_Conf;
        }

		/// <summary>
		/// Unregistering before registering keeps a repeated Init from adding the handler twice.
		/// Outside test mode the handler is only removed.
		/// </summary>
		void CheckSetTest(bool _istest)
        {
			if (_istest)
			{
				testRoot.SetActive(true);
				TSingleton<EventSystem>.S.UnRegister(CreditEventID.CreditRefreshDrawTestDatas, TestCreditRefreshDrawTestDatas);
				TSingleton<EventSystem>.S.Register(CreditEventID.CreditRefreshDrawTestDatas, TestCreditRefreshDrawTestDatas);
			}
			else
            {
				TSingleton<EventSystem>.S.UnRegister(CreditEventID.CreditRefreshDrawTestDatas, TestCreditRefreshDrawTestDatas);
				testRoot.SetActive(false);
			}
        }

		/// <summary>
		/// The first argument is the drawn reward id. Every cell refreshes its texts on each draw,
		/// but only the matching cell increments its own count.
		/// </summary>
		void TestCreditRefreshDrawTestDatas(int key,params object[] para)
        {
			if (int.Parse(para[0].ToString()) == m_Conf.id)
			{
				m_CurDrawTime++;
			}

			var saveData = DataClassHandler<CreditJackpotData>.data;
			var typeOf = m_Conf.type.GetStringEnum<PropertyType>();
			switch (typeOf)
			{
				case PropertyType.Coin:
					m_TextCount.text = "";
					m_TextSaveTime.text = "";
					break;
				case PropertyType.CoinBagPiece:
					m_TextCount.text = $"当前获得数量:{saveData.m_TotalCoinsChip.ToString("0.00")}";
					m_TextSaveTime.text = "";
					break;
				case PropertyType.IphonePiece:
					m_TextCount.text = $"当前获得数量:{saveData.m_PhoneChip.ToString("0.00")}";
					// Indexes the saved draw records by this row id, so a record must exist for
					// every phone-type row shown in test mode.
					m_TextSaveTime.text = $"存档数量:{saveData.GetDrawItemData()[m_Conf.id].m_DrawNum}";
					break;
				case PropertyType.IphoneSuperPiece:
					m_TextCount.text = $"当前获得数量:{saveData.m_SuperPhoneChip.ToString("0.00")}";
					m_TextSaveTime.text = $"存档数量:{saveData.GetDrawItemData()[m_Conf.id].m_DrawNum}";
					break;
			}

			m_TextCurTime.text = $"当前抽到次数:{m_CurDrawTime}";


		}
    }

}
