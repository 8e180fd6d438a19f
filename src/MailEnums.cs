/// <summary>
/// Mail categories, with Unknown pinned to -1 so Gift starts at 0; mail display options follow.
/// </summary>
public enum MailCategory
{
	Unknown = -1,
	Gift,
	ChainedGift,
	ChainedRequest,
	ChainedSuggestion,
	ClanInvite
}

public enum MailDisplayOption
{
	Accept,
	Send,
	Join
}
