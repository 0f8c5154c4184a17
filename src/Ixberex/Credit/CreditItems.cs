/*
 * Three list-row components fill their UI from credit data: task rows show name and progress
 * capped at the target, withdraw rows show and expose cash and needed points, and prize rows load
 * icon and name from the prize table by id.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Ixberex
{
	/// <summary>One task row: name and progress.</summary>
	public class CreditTaskItemBase : MonoBehaviour
	{
		[SerializeField]
		protected Text m_TxtName;
		[SerializeField]
		protected Text m_TxtProgress;

		protected CreditTaskData m_Data;

		/// <summary>
		/// Storing the data lets the other overload refresh the row later from m_Data alone.
		/// </summary>
		public void UpdateItem(AbstractPanel panel, CreditTaskData data, int index)
		{
			m_Data = data;
			UpdateItem(panel, index);
		}

		public void UpdateItem(AbstractPanel panel, int index)
		{
			if (m_Data == null)
			{
				return;
			}
			m_TxtName.text = m_Data.name;
			// Capped at the target: count 7 with target 5 shows "5/5".
			m_TxtProgress.text = $"{Mathf.Min(m_Data.count, m_Data.target)}/{m_Data.target}";
		}
	}

	/// <summary>One withdraw choice: cash in hundredths of a yuan, needPt as the withdraw panel sets it.</summary>
	public class CreditWithdrawItemBase : MonoBehaviour
	{
		[SerializeField]
		private Text m_TxtCash;
		[SerializeField]
		private Text m_TxtNeed;

		public float cash;
		public int needPt;
		public int index;

		public void UpdateItem(int itemIndex, CreditWithdrawItemData data)
		{
			index = itemIndex;
			cash = data.cash;
			needPt = data.needPt;
			// cash is in hundredths, so 880 shows as "8.8元".
			m_TxtCash.text = cash / 100 + "元";
			m_TxtNeed.text = needPt.ToString();
		}
	}

	/// <summary>One prize of the jackpot, from TDCreditPrizeTable.</summary>
	public class CreditActPrizeItemBase : MonoBehaviour
	{
		[SerializeField]
		private Image m_ImgIcon;
		[SerializeField]
		private Text m_TxtName;

		public void InitItem(int id)
		{
			TDCreditPrize prize = TDCreditPrizeTable.GetData(id);
			if (prize == null)
			{
				return;
			}
			m_ImgIcon.sprite = Resources.Load<Sprite>(prize.icon);
			m_TxtName.text = prize.name;
		}
	}
}
