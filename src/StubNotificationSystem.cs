/// <summary>
/// Notification system for unsupported platforms: Strategy None makes NotificationService.Init skip
/// all setup, RegistrationId always returns null, and every other member except RequestAppReview
/// only logs a warning.
/// </summary>
public class StubNotificationSystem : INotificationSystem
{
	public NotificationOptInStrategy Strategy
	{
		get
		{
			return NotificationOptInStrategy.None;
		}
	}

	public string RegistrationId
	{
		get
		{
			Log.Warning(this, "StubNotificationSystem: Notifications not supported on this platform.");
			return null;
		}
	}

	public void OnLaunch()
	{
		Log.Warning(this, "StubNotificationSystem: Notifications not supported on this platform.");
	}

	public void Init()
	{
		Log.Warning(this, "StubNotificationSystem: Notifications not supported on this platform.");
	}

	public void CheckAndReportNotifications()
	{
		Log.Warning(this, "StubNotificationSystem: Notifications not supported on this platform.");
	}

	public void ClearAllNotifications()
	{
		Log.Warning(this, "StubNotificationSystem: Notifications not supported on this platform.");
	}

	public void ScheduleDelayedNotification(int delayInSeconds, string messageTitle, string messageBody)
	{
		Log.Warning(this, "StubNotificationSystem: Notifications not supported on this platform.");
	}

	public void RequestAppReview()
	{
	}
}
