/// <summary>
/// Immutable holder for a notification's delay in seconds, its title and its message text.
/// </summary>
public class NotificationDispatchInfo
{
	public readonly int DelayInSeconds;

	public readonly string Title;

	public readonly string Message;

	public NotificationDispatchInfo(int delayInSeconds, string title, string message)
	{
		DelayInSeconds = delayInSeconds;
		Title = title;
		Message = message;
	}
}
