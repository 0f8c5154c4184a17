/*
 * Two static tables loaded lazily from CSV through TableReader on first access and cached for the
 * rest of the run. The jackpot table is looked up by id, by portId or by row count, the prize
 * table by id; lookups return null when no row matches.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Ixberex
{
	public class TDCreditJackpotItem
	{
		public int id;
		public string type;
		public string portId;
		public float amount;
		public int weight;
		public string rwdIcon;
		public string des;
	}

	/// <summary>Jackpot items, Resources/Table/TDCreditJackpotItem.csv: id,type,portId,amount,weight,rwdIcon,des.</summary>
	public static class TDCreditJackpotItemTable
	{
		private static List<TDCreditJackpotItem> m_Rows;

		private static List<TDCreditJackpotItem> Rows
		{
			get
			{
				if (m_Rows == null)
				{
					m_Rows = TableReader.Read("TDCreditJackpotItem", out _).ConvertAll(c => new TDCreditJackpotItem
					{
						id = TableReader.ToInt(c["id"]),
						type = c["type"],
						portId = c["portId"],
						amount = TableReader.ToFloat(c["amount"]),
						weight = TableReader.ToInt(c["weight"]),
						rwdIcon = c["rwdIcon"],
						des = c["des"],
					});
				}
				return m_Rows;
			}
		}

		public static int count
		{
			get { return Rows.Count; }
		}

		public static TDCreditJackpotItem GetData(int id)
		{
			// Matches the id column, not the row position; with duplicate ids the first row wins.
			return Rows.Find(r => r.id == id);
		}

		public static TDCreditJackpotItem GetAchievementConf(string portId)
		{
			// A null or empty portId returns null before any search; otherwise the first row with
			// that portId is returned.
			return string.IsNullOrEmpty(portId) ? null : Rows.Find(r => r.portId == portId);
		}
	}

	public class TDCreditPrize
	{
		public int id;
		public string name;
		public string icon;
	}

	/// <summary>Prizes of the jackpot, Resources/Table/TDCreditPrize.csv: id,name,icon.</summary>
	public static class TDCreditPrizeTable
	{
		private static List<TDCreditPrize> m_DataList;

		public static List<TDCreditPrize> dataList
		{
			get
			{
				if (m_DataList == null)
				{
					m_DataList = TableReader.Read("TDCreditPrize", out _).ConvertAll(c => new TDCreditPrize { id = TableReader.ToInt(c["id"]), name = c["name"], icon = c["icon"] });
				}
				return m_DataList;
			}
		}

		public static TDCreditPrize GetData(int id)
		{
			return dataList.Find(r => r.id == id);
		}
	}
}
