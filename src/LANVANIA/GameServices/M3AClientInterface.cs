/*
 * Declares the services client the game calls through: accessors to its managers, three
 * argument-free events, read-only state and identifiers, and request methods that answer through
 * callbacks rather than return values. AsyncOp carries one typed operation and reports a
 * ResponseCode with its result, while the PVP calls split the outcome into separate success and
 * failure callbacks.
 */
using System;
using System.Collections.Generic;

namespace LANVANIA.GameServices
{
	/// <summary>
	/// The game's services client as the rest of the game uses it (ServiceManager.M3AClient).
	/// Most members give null or do nothing until IsGSInitialized.
	/// </summary>
	public interface M3AClientInterface
	{
		ClanManagerAccess ClanAccess { get; }
		ChatManagerAccess ChatAccess { get; }
		gs.quest.QuestManager QuestManager { get; }
		GiftingAccess GiftingAccess { get; }
		IPlayerIdentityAccess PlayerIdAccess { get; }
		IChallengeManager ChallengeManager { get; }

		/// <summary>
		/// Handlers added through Register run in registration order, and one registered twice runs
		/// twice.
		/// </summary>
		LANVANIAEvent StateChangedEvent { get; }
		LANVANIAEvent ConfigChangedEvent { get; }
		LANVANIAEvent SocialConnectEvent { get; }

		bool IsGSInitialized { get; }
		bool IsClockValid { get; }
		string AppId { get; }
		string ClientId { get; }
		IDictionary<string, object> State { get; }
		string SocialId { get; set; }
		SocialFriend Admin { get; }

		void InitService(Action callback);
		void SetIdentifier(ClientRecordType type, string value);
		/// <summary>
		/// The class constraint lets the result arrive as null; UpdateMail checks the inbox array
		/// before using it, then passes the code on.
		/// </summary>
		void AsyncOp<TRaw, VProcessed>(Op<TRaw, VProcessed> opInfo, Action<ResponseCode, VProcessed> callback) where VProcessed : class;
		void UpdateServer();
		void FireEvent(string trigger);
		void LogCheater(string fmt, params object[] args);
		void SupportLink();
		void GoToStore();

		void TrackEvent(string eventId, IDictionary<string, object> values = null);
		void TrackMTX(string productId, IDictionary<string, object> values = null);
		void FlushAnalytics();
		gs.crm.CustomerRelationshipEvent CheckForCRMEvent(string trigger);

		void GetPVPEvents(Action<IDictionary<string, object>> success, Action<gs.APIError> failure);
		void GetPVPGroup(string eventId, Action<IDictionary<string, object>> success, Action<gs.APIError> failure);
		void UpdatePVPScore(string eventId, Action<IDictionary<string, object>> success, Action<gs.APIError> failure);
		void CalculatePVPReward(string eventId, Action<IDictionary<string, object>> success, Action<gs.APIError> failure);
		void ClaimPVPReward(string eventId, Action<IDictionary<string, object>> success, Action<gs.APIError> failure);
	}
}
