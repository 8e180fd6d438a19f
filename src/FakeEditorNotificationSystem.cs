/*
 * Editor implementation using the soft-request flow: Init sets a fixed registration id string and
 * fires the registration event at once, and a scheduled notification is delivered back to
 * NotificationService as a Local ReceivedNotification after the delay via LeanTween.
 */
using System.Collections;

public class FakeEditorNotificationSystem : INotificationSystem
{
	public NotificationOptInStrategy Strategy
	{
		get
		{
			// SoftRequest makes NotificationService call Init only after the player has permitted
			// notifications.
			return NotificationOptInStrategy.SoftRequest;
		}
	}

	public string RegistrationId { get; private set; }

	public void OnLaunch()
	{
	}

	public void Init()
	{
		RegistrationId = "XXXXXXXX XXXXXXXX XXXXXXXX XXXXXXXX";
		ServiceManager.NotificationService.RegistrationRecievedEvent.Invoke();
	}

	public void CheckAndReportNotifications()
	{
		Log.Debug(this, "FakeEditorNotificationSystem: CheckAndReportNotifications() not yet supported on this platform.");
	}

	public void ClearAllNotifications()
	{
		Log.Debug(this, "FakeEditorNotificationSystem: ClearAllNotifications() not yet supported on this platform.");
	}

	public void ScheduleDelayedNotification(int delayInSeconds, string messageTitle, string messageBody)
	{
		Log.Info(this, string.Format("FakeEditorNotificationSystem: ScheduleDelayedNotification(messageTitle = {0}, messageBody = {1}, delayInSeconds = {2})", messageTitle, messageBody, delayInSeconds));
		IDictionary body = NotificationService.NotificationDictionaryFromDetails(messageTitle, messageBody);
		ReceivedNotification receivedNotification = new ReceivedNotification(ReceivedNotificationType.Local, body);
		// ReportToService runs after delayInSeconds, emulating delivery without the operating
		// system.
		LeanTween.delayedCall_NoObject(delayInSeconds, receivedNotification.ReportToService);
	}

	public void RequestAppReview()
	{
	}
}
