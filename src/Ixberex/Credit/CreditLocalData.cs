/*
 * The credit account saved on the device: server profile fields, the withdraw choices and two task
 * lists, serialized together by DataClassHandler<CreditLocalData>, while the balance lives apart
 * in PlayerPrefs as a float of hundredths. The withdraw list starts with six built-in choices and
 * is replaced by the server's list when a non-empty one arrives. Each task list counts mission
 * records whose mission id contains the task id, the daily list only records dated today, and each
 * update saves and sends an event for the UI.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace Ixberex
{
	/// <summary>The credit account as kept on the device (DataClassHandler); the balance is PlayerPrefs "RedPack" in hundredths.</summary>
	[Serializable]
	public class CreditLocalData
	{
		public const string PT_KEY = "RedPack";

		public string userId;
		public string wechatId;
		public string nickname;
		public string headImgurl;
		public CreditWithdrawData withdrawData = new CreditWithdrawData();
		public CreditAchievementData achievementData = new CreditAchievementData();
		public CreditDailyTaskData taskData = new CreditDailyTaskData();

		// The balance in hundredths as text ("880" is 8.80 yuan): every reader divides it by 100.
		public string strPt
		{
			// Format "0" gives a whole number with no separators, so a stored 880.4 reads "880".
			get { return PlayerPrefs.GetFloat(PT_KEY, 0f).ToString("0", CultureInfo.InvariantCulture); }
		}

		// The balance in hundredths, the unit of the withdraw items' cash.
		public float GetPts()
		{
			return PlayerPrefs.GetFloat(PT_KEY, 0f);
		}

		// Adds delta (hundredths) to the balance.
		public void SetPtCount(BigInteger delta)
		{
			// A negative delta lowers the balance, with no floor at 0. Example: 880 plus
			// (BigInteger)120 stores 1000.
			float pt = PlayerPrefs.GetFloat(PT_KEY, 0f) + (long)delta;
			PlayerPrefs.SetFloat(PT_KEY, pt);
			Log.i("Credit balance: " + pt);
			// Sent after the new balance is stored, so handlers reading GetPts see it.
			TSingleton<EventSystem>.S.Send(CreditEventID.OnCreditPtUpdate);
		}

		// Account fields from the server; the local balance stays as it is.
		public void UpdateNetData(CreditHttpPortData.UserData data)
		{
			userId = data.id;
			wechatId = data.wechat_openid;
			nickname = data.name;
			headImgurl = data.head_img;
			DataClassHandler<CreditLocalData>.Save();
		}
	}

	[Serializable]
	public class CreditWithdrawItemData
	{
		public string id;
		public float cash;
		public int needPt;

		public CreditWithdrawItemData()
		{
		}

		public CreditWithdrawItemData(string itemId, float itemCash, int itemNeedPt)
		{
			id = itemId;
			cash = itemCash;
			needPt = itemNeedPt;
		}
	}

	[Serializable]
	public class CreditWithdrawData
	{
		/// <summary>
		/// Built-in choices used until the server sends its list; each needPt here is 100 times its
		/// cash.
		/// </summary>
		public List<CreditWithdrawItemData> lstItems = new List<CreditWithdrawItemData>
		{
			new CreditWithdrawItemData("w0", 30f, 3000),
			new CreditWithdrawItemData("w1", 100f, 10000),
			new CreditWithdrawItemData("w2", 500f, 50000),
			new CreditWithdrawItemData("w3", 1000f, 100000),
			new CreditWithdrawItemData("w4", 2000f, 200000),
			new CreditWithdrawItemData("w5", 5000f, 500000),
		};

		public void UpdateNetData(float rate, List<CreditHttpPortData.Get_Withdraw_Info.WithdrawMission> missions)
		{
			// A null or empty server list keeps the current items, yet the save and the event
			// still happen.
			if (missions != null && missions.Count > 0)
			{
				lstItems = missions.ConvertAll(m => new CreditWithdrawItemData(m.id, m.cash, m.need_coin));
			}
			DataClassHandler<CreditLocalData>.Save();
			TSingleton<EventSystem>.S.Send(CreditEventID.OnCreditWithdrawInfoFetched);
		}
	}

	[Serializable]
	public class CreditTaskData
	{
		public string id;
		public string name;
		public int target;
		public int count;

		public CreditTaskData()
		{
		}

		public CreditTaskData(string taskId, string taskName, int taskTarget)
		{
			id = taskId;
			name = taskName;
			target = taskTarget;
		}
	}

	/// <summary>Tasks counted from mission records: a record counts for a task whose id its mission id contains.</summary>
	[Serializable]
	public class CreditTaskListData
	{
		public List<CreditTaskData> lstItems = new List<CreditTaskData>();

		protected Dictionary<string, CreditTaskData> GetMap()
		{
			var map = new Dictionary<string, CreditTaskData>();
			// A later task with a duplicate id overwrites an earlier one in the map.
			lstItems.ForEach(t => map[t.id] = t);
			return map;
		}

		protected virtual bool Counts(CreditHttpPortData.Mission_Submit.SubmitRecord record)
		{
			return true;
		}

		public void UpdateNetData(List<CreditHttpPortData.Mission_Submit.SubmitRecord> records)
		{
			foreach (var task in lstItems)
			{
				// Contains is a substring test, so a record with mission id "daily_single" counts
				// for the task "single"; a null records list sets every count to 0.
				task.count = records == null ? 0 : records.FindAll(r => Counts(r) && r.mission_id != null && r.mission_id.Contains(task.id)).Count;
			}
			DataClassHandler<CreditLocalData>.Save();
			TSingleton<EventSystem>.S.Send(CreditEventID.OnCreditTaskChecked);
		}
	}

	[Serializable]
	public class CreditAchievementData : CreditTaskListData
	{
		public CreditAchievementData()
		{
			lstItems.Add(new CreditTaskData("first_bonus", "领取首个红包", 1));
			lstItems.Add(new CreditTaskData("single", "累计领取红包50次", 50));
			lstItems.Add(new CreditTaskData("jackpot", "累计抽奖10次", 10));
		}

		public Dictionary<string, CreditTaskData> GetAchieveMap()
		{
			return GetMap();
		}
	}

	[Serializable]
	public class CreditDailyTaskData : CreditTaskListData
	{
		public CreditDailyTaskData()
		{
			lstItems.Add(new CreditTaskData("single", "今日领取红包5次", 5));
			lstItems.Add(new CreditTaskData("daily_popcoin", "今日点击金币3次", 3));
		}

		protected override bool Counts(CreditHttpPortData.Mission_Submit.SubmitRecord record)
		{
			// The record's Unix time is turned into the device's local date, so daily counts roll
			// over at local midnight.
			return DateTimeOffset.FromUnixTimeSeconds(record.time).LocalDateTime.Date == DateTime.Today;
		}

		public Dictionary<string, CreditTaskData> GetDailyMap()
		{
			return GetMap();
		}
	}
}
