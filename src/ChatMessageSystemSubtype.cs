/// <summary>
/// String subtype tags for chat messages; BOAST holds "score" and CANCEL_REQUEST holds
/// "gift_cancel", so match values, not member names.
/// </summary>
public static class ChatMessageSystemSubtype
{
	public const string INVITE = "invite";

	public const string UNINVITE = "uninvite";

	public const string BOAST = "score";

	public const string ACHIEVEMENT = "achievement";

	public const string CANCEL_REQUEST = "gift_cancel";

	public const string EVENT_RANK_UP = "event_rank_up";

	public const string EVENT_RANK_DOWN = "event_rank_down";
}
