/*
 * Answer types of the credit server, filled by JsonUtility from the bodies that
 * CreditHttpHandler.Post receives. Every answer has the same envelope; the nested classes, one per
 * call, only say what the envelope's data holds. Field names are the JSON keys, so they must stay
 * exactly as the server writes them.
 */
using System;
using System.Collections.Generic;

namespace Ixberex
{
	/// <summary>Answers of the credit server: every answer is {code, msg, data}; code 0 is success.</summary>
	public class CreditHttpPortData
	{
		/// <summary>
		/// The shared envelope. data is whatever the call returns, and when a key is missing from
		/// the body its field keeps its default.
		/// </summary>
		[Serializable]
		public class Receive<T>
		{
			public int code;
			public string msg;
			public T data;
		}

		[Serializable]
		public class UserData
		{
			public string id;
			public string wechat_openid;
			public string name;
			public string head_img;
			public string invite_code;
			public int coin;
		}

		/// <summary>
		/// Each DataReceive closes Receive over one data type, so every call has a concrete class
		/// to pass as T to Post.
		/// </summary>
		[Serializable]
		public class UserDataReceive : Receive<UserData> { }

		public class Health_Check
		{
			[Serializable]
			public class SubData
			{
				public string timestamp;
			}

			[Serializable]
			public class DataReceive : Receive<SubData> { }
		}

		public class User_Ranking
		{
			[Serializable]
			public class SubData
			{
				/// <summary>
				/// Ranking rows reuse the rank panel's own row type.
				/// </summary>
				public List<CreditRankPanel.RankData> list;
			}

			[Serializable]
			public class DataReceive : Receive<SubData> { }
		}

		public class Get_Mission_Info
		{
			[Serializable]
			public class Mission
			{
				public string id;
				public string name;
				public int bonus;
				public int limit;
			}

			[Serializable]
			public class SubData
			{
				public List<Mission> missions;
			}

			[Serializable]
			public class DataReceive : Receive<SubData> { }
		}

		public class Mission_Query
		{
			[Serializable]
			public class SubData
			{
				public int total;
				/// <summary>
				/// The same record type that a submit answer returns.
				/// </summary>
				public List<Mission_Submit.SubmitRecord> records;
			}

			[Serializable]
			public class DataReceive : Receive<SubData> { }
		}

		public class Mission_Submit
		{
			[Serializable]
			public class SubmitRecord
			{
				public string id;
				public string mission_id;
				public int coin_delta;
				public int multiple;
				/// <summary>
				/// A long, so it holds values past the range of int.
				/// </summary>
				public long time;
			}

			[Serializable]
			public class SubData
			{
				public int coin_delta;
				public int current_coin;
				public SubmitRecord record;
			}

			[Serializable]
			public class DataReceive : Receive<SubData> { }
		}

		public class Mission_Submit_Multi
		{
			/// <summary>
			/// Multiply answers have the submit answer's fields: coin_delta, current_coin and
			/// record.
			/// </summary>
			[Serializable]
			public class SubData : Mission_Submit.SubData { }

			[Serializable]
			public class DataReceive : Receive<SubData> { }
		}

		public class Get_Withdraw_Info
		{
			[Serializable]
			public class WithdrawMission
			{
				public string id;
				/// <summary>
				/// The cash a withdraw item pays out, against need_coin coins.
				/// </summary>
				public float cash;
				public int need_coin;
			}

			[Serializable]
			public class SubData
			{
				public float today_exchange_rate;
				public List<WithdrawMission> missions;
			}

			[Serializable]
			public class DataReceive : Receive<SubData> { }
		}

		public class Withdraw_Request
		{
			[Serializable]
			public class SubData
			{
				public int current_coin;
				public string order_id;
			}

			[Serializable]
			public class DataReceive : Receive<SubData> { }
		}

		public class Bind_Invitation
		{
			[Serializable]
			public class SubData
			{
				public UserData user;
				public int current_coin;
				public int award;
			}

			[Serializable]
			public class DataReceive : Receive<SubData> { }
		}

		public class Get_Invitation_Record
		{
			[Serializable]
			public class Record
			{
				public string user_id;
				public string name;
				public bool valid;
			}

			[Serializable]
			public class SubData
			{
				public int total;
				/// <summary>
				/// valid counts the records whose valid flag is set, out of total.
				/// </summary>
				public int valid;
				public List<Record> records;
			}

			[Serializable]
			public class DataReceive : Receive<SubData> { }
		}

		/// <summary>
		/// Store and retrieve answers both carry this key/value pair as their data.
		/// </summary>
		[Serializable]
		public class KeyValue
		{
			public string key;
			public string value;
		}

		public class Store_Data
		{
			[Serializable]
			public class DataReceive : Receive<KeyValue> { }
		}

		public class Retrieve_Data
		{
			[Serializable]
			public class DataReceive : Receive<KeyValue> { }
		}
	}
}
