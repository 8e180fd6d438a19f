namespace notifications.api
{
	/// <summary>
	/// What GetNotificationInfo reports of the notification settings. The game reads none of it.
	/// </summary>
	public class NotificationInfo
	{
	}
}
