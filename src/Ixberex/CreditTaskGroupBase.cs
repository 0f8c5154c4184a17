/*
 * Shared base for scroll lists of task items. Subclasses clone the template into m_ObjItems and
 * must call InitItems here, which stores the panel and hides the template. UpdateItems redraws
 * every clone, so it depends on that stored panel.
 */
using SydaTia.Game;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Ixberex
{
	public class CreditTaskGroupBase : MonoBehaviour
    {
		protected List<GameObject> m_ObjItems = new List<GameObject>();
		[SerializeField]
		protected CreditTaskItemBase m_ItemBase;
		[SerializeField]
		protected ScrollRect m_Scroll;
		protected AbstractPanel m_HoldingPanel;
		public virtual void InitItems(AbstractPanel panel)
		{
			m_HoldingPanel = panel;
			m_ItemBase.gameObject.SetActive(false);
		}

		public void ClearItems()
		{
			m_ObjItems.ForEach(p => Destroy(p));
			m_ObjItems.Clear();
		}

		/// <summary>
		/// Redraws each clone through the index-only UpdateItem overload, reusing the panel stored
		/// in InitItems; it does nothing before any clones exist.
		/// </summary>
		protected void UpdateItems(int key, params object[] args)
		{
			for(int i =0; i<m_ObjItems.Count;i++)
            {
				m_ObjItems[i].GetComponent<CreditTaskItemBase>().UpdateItem(m_HoldingPanel, i);
            }
		}
    }

}
