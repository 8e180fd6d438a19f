/// <summary>
/// Opt-in strategies: none, always enabled, or a soft request.
/// </summary>
public enum NotificationOptInStrategy
{
	None,
	AlwaysEnabled,
	SoftRequest
}
