/*
 * Shared credit types: event ids sent through EventSystem, panel and property enums, small
 * serializable data shapes and three singletons. CreditHttpConfig reads its server settings in its
 * static constructor, CreditRemoteConfMgr falls back to defaults when its asset is missing, and
 * CreditTaskMgr reports a failed mission in the log and as a floating message.
 */
using System;
using UnityEngine;

namespace Ixberex
{
	public enum CreditEventID
	{
		/// <summary>
		/// Numbering starts at 1000 and the rest follow in order, so inserting a member renumbers
		/// every member after it.
		/// </summary>
		CreditRefreshDrawTestDatas = 1000,
		OnCreditInviteAward,
		OnCreditInviteInfoFetched,
		OnCreditMissionCompletionQueried,
		OnCreditMissionDoubled,
		OnCreditMissionInfoFetched,
		OnCreditMissionVerified,
		OnCreditPtUpdate,
		OnCreditRequestTimeout,
		OnCreditSettingBack,
		OnCreditTaskChecked,
		OnCreditTaskRewardVerified,
		OnCreditUserInfoFetched,
		OnCreditWithdrawInfoFetched,
		OnCreditWithdrawProgressed,
		OnJackPotActDone,
	}

	public enum CreditUI
	{
		CreditCommonPopPanel,
		CreditJackpotPopPanel,
		CreditPopRecordPanel,
		CreditPrizeAddressPanel,
		CreditWithdrawCommitPanel,
		CreditWithdrawConfirmPanel,
	}

	public enum PropertyType
	{
		Coin,
		CoinBagPiece,
		IphonePiece,
		TvPiece,
		IphoneSuperPiece,
		TvSuperPiece,
		GameToken,
	}

	/// <summary>WeChat login answer of the Java client.</summary>
	[Serializable]
	public class TokenInfo
	{
		public string openId;
		public string nickname;
	}

	/// <summary>Credit server address, from Resources/Config/CreditHttpConfig.json; assignable.</summary>
	public static class CreditHttpConfig
	{
		[Serializable]
		class Conf
		{
			public string serverUrl;
			public string wxAppid;
		}

		public static string serverUrl;
		public static string wxAppid;

		/// <summary>
		/// Runs once, on first use of the class; a missing asset makes asset.text throw here. Both
		/// fields may be reassigned afterwards.
		/// </summary>
		static CreditHttpConfig()
		{
			TextAsset asset = Resources.Load<TextAsset>("Config/CreditHttpConfig");
			Conf conf = JsonUtility.FromJson<Conf>(asset.text);
			serverUrl = conf.serverUrl;
			wxAppid = conf.wxAppid;
		}
	}

	public static class CreditRankPanel
	{
		[Serializable]
		public class RankData
		{
			public string name;
			public string value;
		}
	}

	public class CreditTaskMgr : TSingleton<CreditTaskMgr>
	{
		public void HandleMissionFailed(int code, string missionId)
		{
			Log.i($"Credit mission {missionId} failed: {code}");
			TSingleton<FloatMessage>.S.ShowMsg("任务提交失败");
		}
	}

	/// <summary>Remote settings, read from Resources/Config/CreditRemoteConf.json.</summary>
	public class CreditRemoteConfMgr : TSingleton<CreditRemoteConfMgr>
	{
		[Serializable]
		public class InvitationHandler
		{
			public int inviteCountNeed = 3;
		}

		public InvitationHandler invitationHandler;

		public override void OnSingletonInit()
		{
			TextAsset asset = Resources.Load<TextAsset>("Config/CreditRemoteConf");
			// A missing asset falls back to a fresh InvitationHandler, whose inviteCountNeed is 3.
			invitationHandler = asset != null ? JsonUtility.FromJson<InvitationHandler>(asset.text) : new InvitationHandler();
		}
	}
}
