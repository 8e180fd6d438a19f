using System;

/// <summary>
/// A local notification sent a set number of hours after the game is left. The messages are
/// localization keys.
/// </summary>
[Serializable]
public class FixedDelayNotificationData
{
	public int DelayInHours;
	public string TitleMessage;
	public string BodyMessage;
}
