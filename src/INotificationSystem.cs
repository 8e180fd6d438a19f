/// <summary>
/// Notification contract: opt-in strategy, registration ID, launch and init hooks, scheduling by
/// delay in seconds, checking and reporting, clearing, and app review requests.
/// </summary>
public interface INotificationSystem
{
	NotificationOptInStrategy Strategy { get; }
	string RegistrationId { get; }

	void OnLaunch();

	void Init();

	void CheckAndReportNotifications();

	void ClearAllNotifications();

	void ScheduleDelayedNotification(int delayInSeconds, string messageTitle, string messageBody);

	void RequestAppReview();
}
