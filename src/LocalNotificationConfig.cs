using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The local notifications the game schedules, kept in Resources/LocalNotificationConfig.
/// </summary>
public class LocalNotificationConfig : ScriptableObject
{
	private static LocalNotificationConfig _instance;

	public static LocalNotificationConfig Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = Resources.Load("LocalNotificationConfig") as LocalNotificationConfig;
			}
			return _instance;
		}
	}

	// Shows each notification at once, for testing.
	public bool ShowImmediateNotification;
	// Reads the data's hours as minutes, for testing.
	public bool TreatDataHoursAsTimeMinutes;
	public List<FixedDelayNotificationData> FixedDelayNotifications = new List<FixedDelayNotificationData>();
	public List<DynamicDelayNotificationData> DynamicDelayNotifications = new List<DynamicDelayNotificationData>();
}
