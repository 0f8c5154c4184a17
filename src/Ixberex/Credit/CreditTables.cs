using System.Collections.Generic;
using System.Globalization;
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
					m_Rows = TDCreditPrizeTable.ReadCsv("Table/TDCreditJackpotItem").ConvertAll(c => new TDCreditJackpotItem
					{
						id = int.Parse(c[0]),
						type = c[1],
						portId = c[2],
						amount = float.Parse(c[3], CultureInfo.InvariantCulture),
						weight = int.Parse(c[4]),
						rwdIcon = c[5],
						des = c[6],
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
			return Rows.Find(r => r.id == id);
		}

		public static TDCreditJackpotItem GetAchievementConf(string portId)
		{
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
					m_DataList = ReadCsv("Table/TDCreditPrize").ConvertAll(c => new TDCreditPrize { id = int.Parse(c[0]), name = c[1], icon = c[2] });
				}
				return m_DataList;
			}
		}

		public static TDCreditPrize GetData(int id)
		{
			return dataList.Find(r => r.id == id);
		}

		// The rows of a CSV text asset after its header line.
		public static List<string[]> ReadCsv(string path)
		{
			var rows = new List<string[]>();
			TextAsset asset = Resources.Load<TextAsset>(path);
			if (asset == null)
			{
				Log.e("Table missing: " + path);
				return rows;
			}
			string[] lines = asset.text.Replace("\r", "").Split('\n');
			for (int i = 1; i < lines.Length; i++)
			{
				if (lines[i].Trim().Length > 0)
				{
					rows.Add(lines[i].Split(','));
				}
			}
			return rows;
		}
	}
}
