/// <summary>
/// A line of the clan chat as the chat window shows it: who sent it and when, its text, and for
/// requests the request id and the item asked for. Built from a received ChatMessageModel, whose
/// type picks the text.
/// </summary>
public class ClanChatMessageModel
{
	public string ClanID;
	public string SenderPlayerID;
	public string DisplayName;
	public string RequestID;
	public long TimestampUTC;
	public string Message;
	// The item asked for, as "type:amount".
	public string Data;
	public RedeemableItem Gift;

	public ClanChatMessageModel(string senderPlayerId, string message, long timestampUtc)
	{
		SenderPlayerID = senderPlayerId;
		DisplayName = senderPlayerId;
		Message = message;
		TimestampUTC = timestampUtc;
	}

	public ClanChatMessageModel(string senderPlayerId, string message, long timestampUtc, string gift, string requestId)
		: this(senderPlayerId, message, timestampUtc)
	{
		RequestID = requestId;
		setGift(gift);
	}

	public ClanChatMessageModel(ClanModel clan, ChatMessageModel model)
	{
		ClanID = clan != null ? clan.UniqueID : null;
		SenderPlayerID = model.SenderId;
		DisplayName = ServiceManager.PlayerDisplayDataTracker.GetDisplayName(model.SenderId) ?? model.DisplayName;
		RequestID = model.Id;
		TimestampUTC = model.Timestamp;
		setGift(model.Data as string);

		// The player the message is about: the one named by its id, or its sender.
		string about = ServiceManager.PlayerDisplayDataTracker.GetDisplayName(model.Id ?? model.SenderId) ?? DisplayName;
		switch (model.Type)
		{
			case ChatType.Text:
				Message = model.Body;
				break;
			case ChatType.Score:
				Message = Localizer.Key("clan_player_boast", about, gs.data.Data.Opt(model.Data, "s", 0).ToString(), gs.data.Data.Opt(model.Data, "l", 0).ToString());
				break;
			case ChatType.Achievement:
				Message = Localizer.Key("clan_message_achievement", DisplayName);
				break;
			case ChatType.JoinRequest:
			case ChatType.ProposedInvite:
				Message = Localizer.Key("clan_player_invite_request", about);
				break;
			case ChatType.RequestGift:
				Message = Localizer.Key("clan_requested_item", DisplayName);
				break;
			case ChatType.Joined:
				Message = Localizer.Key("clan_player_joined", about);
				break;
			case ChatType.Left:
				Message = Localizer.Key("clan_player_left", about);
				break;
			case ChatType.Kick:
				Message = Localizer.Key("clan_player_kicked", about);
				break;
			case ChatType.ClanPromote:
				Message = Localizer.Key("clan_player_rank_promoted", about);
				break;
			case ChatType.ClanDemote:
				Message = Localizer.Key("clan_player_rank_demoted", about);
				break;
			case ChatType.EventRankUp:
				Message = Localizer.Key("challenge_event_rank_up");
				break;
			case ChatType.EventRankDown:
				Message = Localizer.Key("challenge_event_rank_down");
				break;
			default:
				Message = model.Body;
				break;
		}
	}

	/// <summary>
	/// "type:amount", or a bare item type for one of it.
	/// </summary>
	private void setGift(string gift)
	{
		Data = gift;
		if (!string.IsNullOrEmpty(gift))
		{
			SerializedRedeemableItem item = SerializedRedeemableItem.FromColonSeparatedString(gift);
			Gift = item != null ? RedeemableItem.Create(item) : RedeemableItem.Create(gift, 1);
		}
	}
}
