/*
 * Sends each credit-server call as one JSON POST and hands back the typed answer. Every public
 * method fills only the Request fields its call needs, then passes a path and an answer type to
 * Post. Post joins the path to CreditHttpConfig.serverUrl, parses the answer and, on the main
 * thread, either calls the callback or sends OnCreditRequestTimeout and runs fail. Only
 * HealthCheck and GetInviteRecord take a fail action; the other calls hear of a failure only
 * through that event.
 */
using System;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;
using PD = Ixberex.CreditHttpPortData;

namespace Ixberex
{
	/// <summary>One POST with a JSON body per credit server call; the answer comes back on the main thread.</summary>
	public class CreditHttpHandler
	{
		/// <summary>
		/// The single body shape for every call. JsonUtility writes all public fields, so unset
		/// ints and bools also go out, as 0 and false.
		/// </summary>
		[Serializable]
		public class Request
		{
			public string user_id;
			public string device_id;
			public string app_id;
			public string code;
			public string type;
			public string mission_id;
			public string record_id;
			public string gift_id;
			public string email;
			public string contact;
			public string comment;
			public string key;
			public string value;
			public string condition;
			public int bonus;
			public int cost;
			public int multiple;
			public int days;
			public int size;
			public int index;
			public int count;
			public int need_sns;
			public bool detail;
		}

		/// <summary>
		/// A failure is a request that does not succeed or an answer that cannot be parsed. The
		/// success callback gets the answer whatever its code, so callers must check d.code
		/// themselves.
		/// </summary>
		private void Post<T>(string path, Request body, Action<T> callback, Action fail = null) where T : class
		{
			string url = CreditHttpConfig.serverUrl.TrimEnd('/') + "/" + path;
			UnityWebRequest req = new UnityWebRequest(url, "POST");
			req.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(JsonUtility.ToJson(body)));
			req.downloadHandler = new DownloadHandlerBuffer();
			req.SetRequestHeader("Content-Type", "application/json");
			// Seconds; when a call runs past this it ends as a failed request and takes the fail
			// path below.
			req.timeout = 10;
			req.SendWebRequest().completed += op =>
			{
				T data = null;
				// Anything other than Success, including HTTP error statuses, leaves data null.
				if (req.result == UnityWebRequest.Result.Success)
				{
					try
					{
						// A parse error is caught, so a bad body becomes a failure and never
						// throws into the engine loop.
						data = JsonUtility.FromJson<T>(req.downloadHandler.text);
					}
					catch (Exception e)
					{
						Log.i("Credit answer unreadable: " + path + " " + e.Message);
					}
				}
				else
				{
					Log.i("Credit request failed: " + path + " " + req.error);
				}
				// The request is disposed here, before either callback runs, so nothing after this
				// line may read req.
				req.Dispose();
				if (data == null)
				{
					// The path tells event listeners which call failed.
					TSingleton<EventSystem>.S.Send(CreditEventID.OnCreditRequestTimeout, path);
					fail?.Invoke();
					return;
				}
				callback?.Invoke(data);
			};
		}

		public void HealthCheck(Action<string> callback, Action fail)
		{
			Post<PD.Health_Check.DataReceive>("health", new Request(), d =>
			{
				// A transport failure and a nonzero code both end in fail. A caller only ever gets
				// the timestamp string.
				if (d.code == 0 && d.data != null)
				{
					callback?.Invoke(d.data.timestamp);
				}
				else
				{
					fail?.Invoke();
				}
			}, fail);
		}

		public void RegisterGuest(Action<PD.UserDataReceive> callback)
		{
			// A guest is tied to this device through device_id; app_id and code are sent empty.
			Post("user/register", new Request { type = "guest", device_id = DeviceID.Get() }, callback);
		}

		/// <summary>
		/// The same path as the guest overload, with the caller choosing type and adding app_id and
		/// code.
		/// </summary>
		public void RegisterGuest(string appId, string code, string type, Action<PD.UserDataReceive> callback)
		{
			Post("user/register", new Request { type = type, app_id = appId, code = code, device_id = DeviceID.Get() }, callback);
		}

		public void GetUserInfo(string userId, Action<PD.UserDataReceive> callback)
		{
			Post("user/info", new Request { user_id = userId }, callback);
		}

		public void RequstUserRanking(int count, Action<PD.User_Ranking.DataReceive> callback, int needSNS, string condition)
		{
			Post("user/ranking", new Request { count = count, need_sns = needSNS, condition = condition }, callback);
		}

		public void GetMissioninfo(string userId, Action<PD.Get_Mission_Info.DataReceive> callback)
		{
			Post("mission/info", new Request { user_id = userId }, callback);
		}

		public void QueryMissionRecord(string userId, Action<PD.Mission_Query.DataReceive> callback, string missionId, int days, int size, int index)
		{
			Post("mission/query", new Request { user_id = userId, mission_id = missionId, days = days, size = size, index = index }, callback);
		}

		public void MissionSubmit(string userId, string missionId, Action<PD.Mission_Submit.DataReceive> callback, int bonus, int cost, int multiple)
		{
			Post("mission/submit", new Request { user_id = userId, mission_id = missionId, bonus = bonus, cost = cost, multiple = multiple }, callback);
		}

		public void MissionSubmitMultiple(string userId, string missionId, string recordId, Action<PD.Mission_Submit_Multi.DataReceive> callback, int multiple)
		{
			Post("mission/multiply", new Request { user_id = userId, mission_id = missionId, record_id = recordId, multiple = multiple }, callback);
		}

		public void GetWithdrawInfo(string userId, Action<PD.Get_Withdraw_Info.DataReceive> callback)
		{
			Post("withdraw/info", new Request { user_id = userId }, callback);
		}

		public void RequestExchange(string userId, string giftId, string email, Action<PD.Withdraw_Request.DataReceive> callback, string contact, string comment)
		{
			Post("withdraw/exchange", new Request { user_id = userId, gift_id = giftId, email = email, contact = contact, comment = comment }, callback);
		}

		public void BindInviteCode(string userId, string code, Action<PD.Bind_Invitation.DataReceive> callback)
		{
			Post("invite/bind", new Request { user_id = userId, code = code }, callback);
		}

		public void GetInviteRecord(string userId, bool detail, Action<PD.Get_Invitation_Record.DataReceive> callback, string condition, int size, Action fail)
		{
			// The only call besides HealthCheck that passes fail through to Post.
			Post("invite/record", new Request { user_id = userId, detail = detail, condition = condition, size = size }, callback, fail);
		}

		public void StoreUserData(string userId, string key, string value, Action<PD.Store_Data.DataReceive> callback)
		{
			Post("data/store", new Request { user_id = userId, key = key, value = value }, callback);
		}

		public void RetrieveUserData(string userId, string key, Action<PD.Retrieve_Data.DataReceive> callback)
		{
			Post("data/retrieve", new Request { user_id = userId, key = key }, callback);
		}
	}
}
