using System;

/// <summary>
/// A local notification whose time is worked out by the handler registered for its category. The
/// messages are localization keys.
/// </summary>
[Serializable]
public class DynamicDelayNotificationData
{
	public NotificationCategory Category;
	public string TitleMessage;
	public string BodyMessage;
}
