/*
 * Wraps one delivered notification with its Local or Remote origin and payload dictionary. logSelf
 * dumps the payload through Prime31 utilities, and ReportToService hands the object to
 * NotificationService, which stores it.
 */
using System.Collections;

public class ReceivedNotification
{
	public readonly ReceivedNotificationType NotificationType;

	public readonly IDictionary NotificationBody;

	public ReceivedNotification(ReceivedNotificationType type, IDictionary body)
	{
		NotificationType = type;
		NotificationBody = body;
	}

	public void logSelf()
	{
		// An empty or missing payload only produces a warning.
		if (NotificationBody == null || NotificationBody.Count == 0)
		{
			Log.Warning(this, string.Format("<color=#ff0000>{0} -> logSelf(), NotificationBody is null or empty.</color>", GetType()));
		}
		else
		{
			Prime31.Utils.logObject(NotificationBody);
		}
	}

	public void ReportToService()
	{
		ServiceManager.NotificationService.OnReceiveNotification(this);
	}
}
