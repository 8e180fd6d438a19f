/// <summary>
/// Challenge error codes; None is 0, so an unset value means no error.
/// </summary>
public enum ChallengeError
{
	None,
	InvalidState,
	NotFound,
	NotConnected,
	NotInClan,
	Unknown
}
