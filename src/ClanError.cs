/// <summary>
/// There is no None member, so an unset ClanError reads as InvalidState (0).
/// </summary>
public enum ClanError
{
	InvalidState,
	NotAuthorized,
	NotFound,
	NotConnected,
	PlayerNotFound,
	Profanity
}
