/*
 * Keeps the jackpot's progress on the device and reacts to verified jackpot missions.
 * CreditJackpotData holds chip totals, draw counts and per-item draw counts, and each mutator
 * saves the whole object through DataClassHandler at once. CreditJackpotMgr registers for mission
 * verification at singleton init, credits the table amount for matching coin items and announces
 * the finished act.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Ixberex
{
	[Serializable]
	public class CreditDrawItemData
	{
		public int m_Id;
		public int m_DrawNum;

		public void AddOneTime()
		{
			m_DrawNum++;
			// Saves the whole CreditJackpotData held by DataClassHandler, so the increment is kept
			// only if this item sits in that instance's list.
			DataClassHandler<CreditJackpotData>.Save();
		}
	}

	/// <summary>Jackpot progress kept on the device (DataClassHandler).</summary>
	[Serializable]
	public class CreditJackpotData
	{
		public float m_TotalCoinsChip;
		public float m_PhoneChip;
		public float m_SuperPhoneChip;
		public int m_DrawnCount;
		public int m_CurrentDrawCount;
		public int m_InviteValid;
		public List<CreditDrawItemData> m_DrawItems = new List<CreditDrawItemData>();

		public void AddDrawnCount(int count)
		{
			m_DrawnCount += count;
			DataClassHandler<CreditJackpotData>.Save();
		}

		public void SubCurrentDrawCount()
		{
			// Clamped at 0: a call with no draws left saves and leaves 0.
			m_CurrentDrawCount = Math.Max(0, m_CurrentDrawCount - 1);
			DataClassHandler<CreditJackpotData>.Save();
		}

		public void AddCoinBagPiece(float amount)
		{
			m_TotalCoinsChip += amount;
			DataClassHandler<CreditJackpotData>.Save();
		}

		public void AddPhoneChips(float amount)
		{
			m_PhoneChip += amount;
			DataClassHandler<CreditJackpotData>.Save();
		}

		public void AddSuperPhoneChips(float amount)
		{
			m_SuperPhoneChip += amount;
			DataClassHandler<CreditJackpotData>.Save();
		}

		// Per-item draw counts, indexed by jackpot item id.
		public List<CreditDrawItemData> GetDrawItemData()
		{
			// Pads the list up to the table's row count, each new entry's m_Id being its list
			// position; a longer list is not trimmed.
			while (m_DrawItems.Count < TDCreditJackpotItemTable.count)
			{
				m_DrawItems.Add(new CreditDrawItemData { m_Id = m_DrawItems.Count });
			}
			return m_DrawItems;
		}

		public CreditDrawItemData GetSingleDrawItemData(int id)
		{
			var items = GetDrawItemData();
			return id >= 0 && id < items.Count ? items[id] : null;
		}

		// Each valid invite gives one draw.
		public void UpdateInviteData(CreditHttpPortData.Get_Invitation_Record.DataReceive data)
		{
			m_InviteValid = data.data.valid;
			// Example: 5 valid invites and 3 draws made leave 2 draws; 2 invites with 3 draws made
			// leave 0, not -1.
			m_CurrentDrawCount = Math.Max(0, m_InviteValid - m_DrawnCount);
			DataClassHandler<CreditJackpotData>.Save();
		}
	}

	public class CreditJackpotMgr : TSingleton<CreditJackpotMgr>
	{
		public override void OnSingletonInit()
		{
			TSingleton<EventSystem>.S.Register(CreditEventID.OnCreditMissionVerified, OnMissionVerified);
		}

		// Picks a jackpot item id by the table's weights.
		public int GetRandomDrawId()
		{
			int total = 0;
			for (int i = 0; i < TDCreditJackpotItemTable.count; i++)
			{
				total += TDCreditJackpotItemTable.GetData(i).weight;
			}
			// The int Range excludes total, so pick lies in [0, total). With weights 2, 3, 5 and
			// pick 4: 4-2 is 2, 2-3 is -1, so position 1 is returned.
			int pick = UnityEngine.Random.Range(0, total);
			for (int i = 0; i < TDCreditJackpotItemTable.count; i++)
			{
				pick -= TDCreditJackpotItemTable.GetData(i).weight;
				if (pick < 0)
				{
					return i;
				}
			}
			return 0;
		}

		// A coin item of the jackpot is submitted with bonus 0: credit the table amount and end the draw.
		private void OnMissionVerified(int key, params object[] args)
		{
			var sub = args != null && args.Length > 0 ? args[0] as CreditHttpPortData.Mission_Submit.SubData : null;
			var conf = sub?.record == null ? null : TDCreditJackpotItemTable.GetAchievementConf(sub.record.mission_id);
			if (conf == null)
			{
				return;
			}
			if (sub.coin_delta == 0)
			{
				DataClassHandler<CreditLocalData>.data.SetPtCount((BigInteger)(int)conf.amount);
			}
			TSingleton<EventSystem>.S.Send(CreditEventID.OnJackPotActDone, conf.portId, conf.type);
		}
	}
}
