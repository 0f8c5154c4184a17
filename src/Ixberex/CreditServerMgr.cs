/*
 * Wraps a CreditHttpHandler so game code can register or look up a credit user, submit missions,
 * query records, withdraw, exchange, bind invite codes and store key-value data. Init must run
 * first, because it creates the handler and seeds the device id and a local timestamp. Most public
 * calls read the user id from CreditLocalData and return silently when it is empty, so they do
 * nothing until a register or user-info reply has stored one. Replies are checked by
 * IsResponeseCodeOk, written back into CreditLocalData (coin count, achievements, withdraw data)
 * and then announced through EventSystem events or caller callbacks.
 */
using System;
using SydaTia.Game;
using NORNERO;
using NORNERO.Channel;
using Ixberex;
using UnityEngine;


namespace Ixberex
{
	/// <summary>
	/// Credit服务器端管理器
	/// </summary>
	public class CreditServerMgr : TSingleton<CreditServerMgr>
	{
		#region Property
		// 用户id
		private string m_UUID = "";
		/// <summary>
		/// Empty until Init fills it from DeviceID.Get.
		/// </summary>
		public string uuId { get { return m_UUID; } }

		// 服务器时间戳
		private string m_ServerTimestamp;
		/// <summary>
		/// Holds the value from CustomExtensions.GetTimeStampUniSec after Init, and is replaced by
		/// the string HealthCheck returns in GetServerTime.
		/// </summary>
		public string ServerTimestamp { get { return m_ServerTimestamp; } }

		/// <summary>
		/// Created only in Init, and every server call goes through it, so a request that reaches
		/// it before Init fails with a NullReferenceException.
		/// </summary>
		private CreditHttpHandler m_HttpHandler;

		#endregion

		#region Public method

		public void Init()
		{
			m_UUID = DeviceID.Get();
			
			m_ServerTimestamp = CustomExtensions.GetTimeStampUniSec();
			Log.i(">>>>>>" + m_UUID);

			m_HttpHandler = new CreditHttpHandler();
		}
		
		/// <summary>
		/// Code 0 counts as success and nothing is logged, while any other code goes through
		/// HandleCommonError. Callers also require data != null, so a reply with code 0 and no
		/// payload is dropped without a log.
		/// </summary>
		private bool IsResponeseCodeOk(int code, string msg)
		{
			if (code == 0)
			{
				// There is no common error to handle
				return true;
			}
			
			HandleCommonError(code, msg);
			return false;
		}
		
		private void HandleCommonError(int code, string msg)
		{
			// msg is percent-decoded before it is logged and before it is displayed.
			Debug.LogError($"{code} - {Uri.UnescapeDataString(msg)}");
			
			// Only -21 shows a popup here, and other nonzero codes are just logged.
			// HandleBindInviteCode skips -21 in its own popup, so that message is not shown twice.
			if (code == -21)
			{
				UIMgr.S.OpenTopPanel<CreditUI>(CreditUI.CreditCommonPopPanel, null, string.Format("{0}", Uri.UnescapeDataString(msg)));
			}
		}

		#region For performance of Login

		/// <summary>
		/// Order matters: a stored user id wins over a WeChat code, and a guest account is the last
		/// resort. For example, an empty userId with wechatCode "abc" goes to RegisterWechat, and
		/// when both are empty it goes to RegisterGuest.
		/// </summary>
		public void InitUserInfo(string wechatCode)
		{
			if (!string.IsNullOrEmpty(DataClassHandler<CreditLocalData>.data.userId))
			{
				// 如果本地有用户信息， 直接查询最新的用户信息
				GetUserInfo();
			}
			else if (!string.IsNullOrEmpty(wechatCode))
			{
				// 每个游戏开始时重新用当前登录微信账号标示，服务器逻辑会自动绑定游客账号和之前绑定过微信号一致的账号
				RegisterWechat(CreditHttpConfig.wxAppid, wechatCode);
			}
			else
			{
				// 如果没有就register一个account
				RegisterGuest();
			}
		}

		#endregion

		#region Count query

		public void QueryCompletionRecordCount(string missionId = null, int days = 1)
		{
			if (string.IsNullOrEmpty(DataClassHandler<CreditLocalData>.data.userId)) return;

			// Asks for page 1 of 30 records for one mission over the given days. The reply only
			// fires OnCreditMissionCompletionQueried with the total count, not with the records.
			m_HttpHandler.QueryMissionRecord(DataClassHandler<CreditLocalData>.data.userId, HandleCompletionCountQuery, missionId, days, 30, 1);
		}

		public void QueryGlobalMissionCompletion(int size = 30, int index = 1)
		{
			if (string.IsNullOrEmpty(DataClassHandler<CreditLocalData>.data.userId)) return;

			// Unlike QueryCompletionRecordCount, this passes no mission id and 0 days. The
			// returned records are fed into achievementData rather than sent as an event.
			m_HttpHandler.QueryMissionRecord(DataClassHandler<CreditLocalData>.data.userId, HandleGlobalMissionQuery, null, 0, size, index);
		}

		#endregion

		#region Time

		/// <summary>
		/// Works without a user id. On success the returned string replaces ServerTimestamp before
		/// _callback runs, so the callback can read the new value; on failure the timestamp is left
		/// unchanged.
		/// </summary>
		public void GetServerTime(Action _callback = null, Action _callbackfail = null)
		{
			// Report health state for server at the beginning of game
			m_HttpHandler.HealthCheck(str =>
			{
				m_ServerTimestamp = str;
				_callback?.Invoke();
			},
			_callbackfail);
		}

		#endregion

		#region UserInfo

		public void RegisterGuest()
		{
			// The reply goes through HandleUserData, which stores the new account and its id in
			// CreditLocalData.
			m_HttpHandler.RegisterGuest(HandleUserData);
		}

		public void RegisterWechat(string appId, string code)
		{
			// Calls the same handler method as RegisterGuest, adding the app id, the code and the
			// "wechat" type. Success mirrors HandleUserData. Any failure, including code 0 with no
			// data, shows a toast and falls back to RegisterGuest, so the player still ends up
			// with an account.
			m_HttpHandler.RegisterGuest(appId, code, "wechat", data =>
			{
				if (IsResponeseCodeOk(data.code, data.msg) && data.data != null)
				{
					DataClassHandler<CreditLocalData>.data.UpdateNetData(data.data);
					TSingleton<EventSystem>.S.Send(CreditEventID.OnCreditUserInfoFetched);
					
					if (!string.IsNullOrEmpty(data.data.id))
					{
						TMonoSingleton<DataAnalysisMgr>.S.CustomEvent("user", data.data.id);
					}
				}
				else
				{
					TSingleton<FloatMessage>.S.ShowMsg("微信绑定失败");
					RegisterGuest();
				}
			});
		}

		/// <summary>
		/// 绑定微信
		/// </summary>
		/// <param name="appId"></param>
		/// <param name="code"></param>
		public void BindUserWechat(string appId, string code)
		{
			// Needs an existing account, and the user id stays the locally stored one.
			if (string.IsNullOrEmpty(DataClassHandler<CreditLocalData>.data.userId))
			{
				return;
			}
			
			// code is parsed as JSON here, and openId and nickname are read from it.
			TokenInfo tokenInfo = JsonUtility.FromJson<TokenInfo>(code);
			
			// No request is sent here. A reply with code 0 is built locally from the stored user
			// id, the token fields and the RedPack float in PlayerPrefs (cast to int, default 0).
			// It is then passed through HandleUserData exactly like a server reply.
			var mockData = new CreditHttpPortData.UserDataReceive{
				code = 0,
				msg = "001",
				data = new CreditHttpPortData.UserData {
					id = DataClassHandler<CreditLocalData>.data.userId,
					wechat_openid = tokenInfo.openId,
					name = tokenInfo.nickname,
					coin = (int)PlayerPrefs.GetFloat("RedPack", 0f)
				}
			};
			
			HandleUserData(mockData);
		}

		public void GetUserInfo()
		{
			if (string.IsNullOrEmpty(DataClassHandler<CreditLocalData>.data.userId)) 
				return;

			m_HttpHandler.GetUserInfo(DataClassHandler<CreditLocalData>.data.userId, HandleUserData);
		}

		/// <summary>
		/// Needs no user id. needSNS is sent as 1 or 0, and condition defaults to "coin".
		/// </summary>
		public void RequestUserRanking(int count, Action<CreditHttpPortData.User_Ranking.DataReceive> handler, bool needSNS = false, string condition = "coin")
		{
			m_HttpHandler.RequstUserRanking(count, handler, needSNS ? 1 : 0,condition);
		}

		/// <summary>
		/// Shared success path for guest, WeChat, user-info and bind replies: it merges the data
		/// into CreditLocalData, fires OnCreditUserInfoFetched, then logs a "user" analytics event
		/// when an id is present. Failures only go through the common error handling.
		/// </summary>
		private void HandleUserData(CreditHttpPortData.UserDataReceive data)
		{
			if (IsResponeseCodeOk(data.code, data.msg) && data.data != null)
			{
				DataClassHandler<CreditLocalData>.data.UpdateNetData(data.data);
				TSingleton<EventSystem>.S.Send(CreditEventID.OnCreditUserInfoFetched);
				
				if (!string.IsNullOrEmpty(data.data.id))
				{
					TMonoSingleton<DataAnalysisMgr>.S.CustomEvent("user", data.data.id);
				}
			}
		}

		#endregion

		#region MissionInfo

		public void GetMissionInfo()
		{
			if (string.IsNullOrEmpty(DataClassHandler<CreditLocalData>.data.userId)) return;

			m_HttpHandler.GetMissioninfo(DataClassHandler<CreditLocalData>.data.userId, UpdateMissions);
		}
		
		/// <summary>
		/// The two branches behave differently. With a mission id, no request is made: bonus is
		/// passed to SetPtCount, and OnCreditMissionVerified is sent with a locally built SubData
		/// holding coin_delta and mission_id. Only a null missionId reaches the server, whose
		/// current_coin then sets the count, and any failure goes to
		/// CreditTaskMgr.HandleMissionFailed. cost and multiple matter only in the server branch.
		/// </summary>
		public void MissionSubmit(string missionId, int bonus = 0, int cost = 0, int multiple = 1)
		{
			Utils.Log("MissionSubmit userId:" + DataClassHandler<CreditLocalData>.data.userId);
			if (string.IsNullOrEmpty(DataClassHandler<CreditLocalData>.data.userId)) 
				return;
			
			if (missionId != null)
			{
				Utils.Log("获得金额:"+bonus);
				DataClassHandler<CreditLocalData>.data.SetPtCount((BigInteger)bonus);
				
				var data = new CreditHttpPortData.Mission_Submit.SubData();
				data.coin_delta = bonus;
				data.record = new CreditHttpPortData.Mission_Submit.SubmitRecord();
				data.record.mission_id = missionId;

				TSingleton<EventSystem>.S.Send(CreditEventID.OnCreditMissionVerified, data);
			}
			else
			{
				m_HttpHandler.MissionSubmit(DataClassHandler<CreditLocalData>.data.userId, missionId, data =>
				{
					if (IsResponeseCodeOk(data.code, data.msg) && data.data != null)
					{
						DataClassHandler<CreditLocalData>.data.SetPtCount((BigInteger)data.data.current_coin);
						
						TSingleton<EventSystem>.S.Send(CreditEventID.OnCreditMissionVerified, data.data);
					}
					else
					{
						CreditTaskMgr.S.HandleMissionFailed(data.code, missionId);
					}
				}, bonus, cost, multiple);
			}
		}

		/// <summary>
		/// Sends the request whenever a user id exists, and hands SubData to the callback instead
		/// of sending OnCreditMissionVerified. The callback is not called on failure; CreditTaskMgr
		/// handles it instead.
		/// </summary>
		public void MissionSubmit(string missionId, Action<CreditHttpPortData.Mission_Submit.SubData> callback, int bonus = 0, int cost = 0, int multiple = 1)
		{
			if (string.IsNullOrEmpty(DataClassHandler<CreditLocalData>.data.userId)) 
				return;

			m_HttpHandler.MissionSubmit(DataClassHandler<CreditLocalData>.data.userId, missionId, data =>
			{
				if (IsResponeseCodeOk(data.code, data.msg) && data.data != null)
				{
					DataClassHandler<CreditLocalData>.data.SetPtCount((BigInteger)data.data.current_coin);
					
					callback?.Invoke(data.data);
				}
				else
				{
					CreditTaskMgr.S.HandleMissionFailed(data.code, missionId);
				}
			}, bonus, cost, multiple);
		}

		/// <summary>
		/// Any empty id stops the call. Success updates the coin count and sends
		/// OnCreditMissionDoubled with the reply.
		/// </summary>
		public void MissionSubmitMultple(string missionId, string recordId, int multiple = 2)
		{
			if (string.IsNullOrEmpty(DataClassHandler<CreditLocalData>.data.userId) || 
			    string.IsNullOrEmpty(missionId) || 
			    string.IsNullOrEmpty(recordId)) return;

			m_HttpHandler.MissionSubmitMultiple(DataClassHandler<CreditLocalData>.data.userId, missionId, recordId, HandleMissionRewardMultiple, multiple);
		}

		/// <summary>
		/// Works like the overload above, except the callback replaces the event, and a failed
		/// reply reaches neither the callback nor CreditTaskMgr.
		/// </summary>
		public void MissionSubmitMultple(string missionId, string recordId, Action<CreditHttpPortData.Mission_Submit_Multi.SubData> callback, int multiple = 2)
		{
			if (string.IsNullOrEmpty(DataClassHandler<CreditLocalData>.data.userId) || 
			    string.IsNullOrEmpty(missionId) || 
			    string.IsNullOrEmpty(recordId)) return;

			m_HttpHandler.MissionSubmitMultiple(DataClassHandler<CreditLocalData>.data.userId, missionId, recordId, data =>
			{
				if (IsResponeseCodeOk(data.code, data.msg) && data.data != null)
				{
					DataClassHandler<CreditLocalData>.data.SetPtCount((BigInteger)data.data.current_coin);
					
					callback?.Invoke(data.data);
				}
			}, multiple);
		}
		
		/// <summary>
		/// The caller's handler gets the whole reply, with no code check or local update done here.
		/// </summary>
		public void QueryMissionCompletion(Action<CreditHttpPortData.Mission_Query.DataReceive> handler, string missionId = null, int days = 1, int size = 30, int index = 1)
		{
			if (string.IsNullOrEmpty(DataClassHandler<CreditLocalData>.data.userId)) return;

			m_HttpHandler.QueryMissionRecord(DataClassHandler<CreditLocalData>.data.userId, handler, missionId, days, size, index);
		}
		
		// 更新任务
		private void UpdateMissions(CreditHttpPortData.Get_Mission_Info.DataReceive data)
		{
			if (IsResponeseCodeOk(data.code, data.msg) && data.data != null)
			{
				TSingleton<EventSystem>.S.Send(CreditEventID.OnCreditMissionInfoFetched, data);
			}
		}

		private void HandleMissionRewardMultiple(CreditHttpPortData.Mission_Submit_Multi.DataReceive data)
		{
			if (IsResponeseCodeOk(data.code, data.msg) && data.data != null)
			{
				DataClassHandler<CreditLocalData>.data.SetPtCount((BigInteger)data.data.current_coin);
				TSingleton<EventSystem>.S.Send(CreditEventID.OnCreditMissionDoubled, data.data);
			}
		}

		private void HandleCompletionCountQuery(CreditHttpPortData.Mission_Query.DataReceive data)
		{
			if (IsResponeseCodeOk(data.code, data.msg) && data.data != null)
			{
				// 这个是查询任务指定天
				// 查询完成记录
				TSingleton<EventSystem>.S.Send(CreditEventID.OnCreditMissionCompletionQueried, data.data.total);
			}
		}

		/// <summary>
		/// 这个是查询成就看的
		/// </summary>
		/// <param name="data"></param>
		private void HandleGlobalMissionQuery(CreditHttpPortData.Mission_Query.DataReceive data)
		{
			if (IsResponeseCodeOk(data.code, data.msg) && data.data != null)
			{
				DataClassHandler<CreditLocalData>.data.achievementData.UpdateNetData(data.data.records);
			}
		}

		#endregion

		#region Withdraw

		/// <summary>
		/// Once both ids are present, the payout goes through WeShareMgr.RedPack with
		/// AdsManager.RedPackNum divided by 100 rather than through m_HttpHandler. So no coin
		/// update or event follows from this method.
		/// </summary>
		public void WithdrawRequest(string missionId, string realName, string cardId, string payRemark = "", string comment = "")
		{
			if (string.IsNullOrEmpty(DataClassHandler<CreditLocalData>.data.userId) || string.IsNullOrEmpty(missionId))
				return;
			
			Utils.Log("CreditServerMgr WithdrawRequest1");
			Utils.Log("DataClassHandler<CreditLocalData>.data.SetPtCount(-AdsManager.RedPackNum);TSingleton<EventSystem>.S.Send<CreditEventID>(CreditEventID.OnCreditWithdrawProgressed);");

			TSingleton<WeShareMgr>.S.RedPack(AdsManager.RedPackNum/100);
		}
		
		public void GetWithdrawInfos()
		{
			if (string.IsNullOrEmpty(DataClassHandler<CreditLocalData>.data.userId)) 
				return;

			m_HttpHandler.GetWithdrawInfo(DataClassHandler<CreditLocalData>.data.userId, RefreshWithdrawInfo);
		}

		/// <summary>
		/// Returns true once the request is sent, not when the server accepts it. The outcome
		/// arrives later as a coin update and OnCreditWithdrawProgressed.
		/// </summary>
		public bool RequestExchange(string giftId, string email, string contact = null, string comment = null)
		{
			if (string.IsNullOrEmpty(DataClassHandler<CreditLocalData>.data.userId) || 
			    string.IsNullOrEmpty(giftId) ||
			    string.IsNullOrEmpty(email)) return false;

			m_HttpHandler.RequestExchange(DataClassHandler<CreditLocalData>.data.userId, giftId, email, data =>
			{
				if (IsResponeseCodeOk(data.code, data.msg) && data.data != null)
				{
					DataClassHandler<CreditLocalData>.data.SetPtCount((BigInteger)data.data.current_coin);
					TSingleton<EventSystem>.S.Send(CreditEventID.OnCreditWithdrawProgressed);
				}
			}, contact, comment);

			return true;
		}
		
		private void HandleWithdraw(CreditHttpPortData.Withdraw_Request.DataReceive data)
		{
			if (IsResponeseCodeOk(data.code, data.msg) && data.data != null)
			{
				DataClassHandler<CreditLocalData>.data.SetPtCount((BigInteger)data.data.current_coin);
				TSingleton<EventSystem>.S.Send(CreditEventID.OnCreditWithdrawProgressed);
			}
		}
		
		private void RefreshWithdrawInfo(CreditHttpPortData.Get_Withdraw_Info.DataReceive data)
		{
			if (IsResponeseCodeOk(data.code, data.msg) && data.data != null)
			{
				// Today's exchange rate and the mission list from the reply replace withdrawData
				// together.
				DataClassHandler<CreditLocalData>.data.withdrawData.UpdateNetData(data.data.today_exchange_rate, data.data.missions);
			}
		}

		#endregion

		#region Invite

		/// <summary>
		/// 绑定邀请码
		/// </summary>
		/// <param name="code"></param>
		public void BindInviteCode(string code)
		{
			if (string.IsNullOrEmpty(DataClassHandler<CreditLocalData>.data.userId)) return;

			// Only the user id is checked, and code is passed on as given.
			m_HttpHandler.BindInviteCode(DataClassHandler<CreditLocalData>.data.userId, code, HandleBindInviteCode);
		}

		public void GetInviteRecord()
		{
			if (string.IsNullOrEmpty(DataClassHandler<CreditLocalData>.data.userId)) return;

			m_HttpHandler.GetInviteRecord(DataClassHandler<CreditLocalData>.data.userId, false, HandleGetInviteRecord, "", 0, null);
		}

		private void HandleBindInviteCode(CreditHttpPortData.Bind_Invitation.DataReceive data)
		{
			if (IsResponeseCodeOk(data.code, data.msg) && data.data != null)
			{
				// Uses the nested user's coin when the reply includes a user, otherwise
				// current_coin.
				DataClassHandler<CreditLocalData>.data.SetPtCount((BigInteger)(data.data.user == null ? data.data.current_coin : data.data.user.coin));
				TSingleton<FloatMessage>.S.ShowMsg($"成功受邀,奖励{data.data.award}金币");
				TSingleton<EventSystem>.S.Send(CreditEventID.OnCreditInviteAward);
			}
			else if (data.code != -21)
			{
				// Code -21 already opened this popup in HandleCommonError, so it is skipped here.
				// Every other failure, including code 0 with no data, shows the decoded message.
				UIMgr.S.OpenTopPanel<CreditUI>(CreditUI.CreditCommonPopPanel, null, string.Format("{0}", Uri.UnescapeDataString(data.msg)));
			}
		}

		private void HandleGetInviteRecord(CreditHttpPortData.Get_Invitation_Record.DataReceive data)
		{
			if (IsResponeseCodeOk(data.code, data.msg) && data.data != null)
			{
				// The event is sent before CreditJackpotData is updated, so listeners that read
				// CreditJackpotData during the event still see the old invite data.
				TSingleton<EventSystem>.S.Send(CreditEventID.OnCreditInviteInfoFetched, data.data);
				DataClassHandler<CreditJackpotData>.data.UpdateInviteData(data);
			}
		}
		#endregion


		#region User data store and retrieve

		public void StoreUserData(string key, string value, Action<CreditHttpPortData.Store_Data.DataReceive> handler)
		{
			if (string.IsNullOrEmpty(DataClassHandler<CreditLocalData>.data.userId)) return;
			
			// The reply goes straight to handler without a code check, and handler never runs when
			// there is no user id.
			m_HttpHandler.StoreUserData(DataClassHandler<CreditLocalData>.data.userId, key, value, handler);
		}
		
		public void RetrieveUserData(string key, Action<CreditHttpPortData.Retrieve_Data.DataReceive> handler)
		{
			if (string.IsNullOrEmpty(DataClassHandler<CreditLocalData>.data.userId)) return;
			
			m_HttpHandler.RetrieveUserData(DataClassHandler<CreditLocalData>.data.userId, key, handler);
		}

		#endregion

		#endregion
	}
}
