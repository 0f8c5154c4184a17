/*
 * Builds the achievement scroll list with one clone of the template item per achievement map
 * entry, numbered in map order. It redraws every clone whenever a task reward is verified or a
 * task is checked.
 */
using SydaTia.Game;
using UnityEngine;
using UnityEngine.UI;

namespace Ixberex
{
	public class CreditAchievementGroup : CreditTaskGroupBase
	{
		public override void InitItems(AbstractPanel panel)
		{
			panel.RegisterEvent(CreditEventID.OnCreditTaskRewardVerified, UpdateItems);
			panel.RegisterEvent(CreditEventID.OnCreditTaskChecked, UpdateItems);
			int index = 0;
			foreach (var item in DataClassHandler<CreditLocalData>.data.achievementData.GetAchieveMap().Values)
			{
				GameObject obj = GameObject.Instantiate(m_ItemBase.gameObject);
				obj.transform.parent = m_Scroll.content;
				obj.transform.ResetTrans();
				m_ObjItems.Add(obj);
				obj.GetComponent<CreditTaskItemBase>().UpdateItem(panel, item, index);
				index++;
			}
			base.InitItems(panel);
		}
	}
}
