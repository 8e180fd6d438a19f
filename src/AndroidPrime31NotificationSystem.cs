/*
 * Connects the game's notification layer to Prime31's Android plugins, using GoogleCloudMessaging
 * for remote push registration and delivery and EtceteraAndroid for scheduling local reminders.
 * OnLaunch should run first, restoring the ids of earlier scheduled local notifications from
 * PlayerPrefs. Init then attaches the event handlers, registers with the sender id and asks both
 * plugins to deliver pending notifications. Received notifications of either kind are wrapped in
 * ReceivedNotification and handed to NotificationService. Scheduled ids live in _messageIds and
 * are rewritten to PlayerPrefs as a comma-separated list after each change, so
 * ClearAllNotifications can cancel them in a later session.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using gs;
using I2.Loc;
using Prime31;
using UnityEngine;

public class AndroidPrime31NotificationSystem : INotificationSystem
{
	/// <summary>
	/// Sender id passed to GoogleCloudMessaging.register in Init.
	/// </summary>
	public const string LANVANIA_GCM_SENDER = "YOUR_GCM_SENDER_ID";

	private const string SCHEDULED_NOTIFICATIONS_PLAYER_PREFS_KEY = "scheduled_notification_ids";

	/// <summary>
	/// Older key spelling; readMessageIdListFromPlayerPrefs reads it in preference to the current
	/// key and deletes it, so the next write moves the list to the current key.
	/// </summary>
	private const string OLD_SCHEDULED_NOTIFICATIONS_PLAYER_PREFS_KEY = "sheduled_notification_ids";

	private string _registrationId;

	private const string ICON = "ic_gcm_notification";

	private const string REMINDER_CATEGORY = "Reminders";

	/// <summary>
	/// Id of the most recently scheduled local notification, or -1 when there is none; each new
	/// notification receives it as cancelsNotificationId.
	/// </summary>
	private int _lastMessageId = -1;

	/// <summary>
	/// True until the first notification after construction or ClearAllNotifications is scheduled;
	/// only that one is marked as the group summary.
	/// </summary>
	private bool _summarize = true;

	/// <summary>
	/// Ids returned by EtceteraAndroid.scheduleNotification, in scheduling order; the last entry is
	/// restored as _lastMessageId on launch.
	/// </summary>
	private readonly List<int> _messageIds = new List<int>();

	public NotificationOptInStrategy Strategy
	{
		get
		{
			// With this strategy NotificationService.Init marks notifications permitted without
			// asking the player.
			return NotificationOptInStrategy.AlwaysEnabled;
		}
	}

	public string RegistrationId
	{
		get
		{
			Log.Info(this, string.Format("<color=#ff00ff>{0} -> RegistrationId get, _registrationId = {1}</color>", GetType(), _registrationId));
			return _registrationId;
		}
	}

	public void OnLaunch()
	{
		// Restores the stored ids before any scheduling or clearing can use them.
		readMessageIdListFromPlayerPrefs();
	}

	public void Init()
	{
		Log.Info(this, string.Format("<color=#ff00ff>{0} -> LateSetup()</color>", GetType()));
		// Handlers are attached before register so the registration result events have a listener.
		GcmCallbackRegistration();
		GoogleCloudMessaging.register(LANVANIA_GCM_SENDER);
		GcmCheckForNotifications();
		EtceteraAndroid.checkForNotifications();
		EtcCallbackRegistration();
	}

	public void CheckAndReportNotifications()
	{
		GcmCheckForNotifications();
		EtceteraAndroid.checkForNotifications();
	}

	public void ClearAllNotifications()
	{
		// Cancels every stored id, then resets the chain: the next notification cancels nothing
		// (-1) and becomes the group summary again, and the empty list deletes the persisted key.
		foreach (int messageId in _messageIds)
		{
			EtceteraAndroid.cancelNotification(messageId);
		}
		_lastMessageId = -1;
		_summarize = true;
		_messageIds.Clear();
		writeMessageIdListToPlayerPrefs();
	}

	public void ScheduleDelayedNotification(int delayInSeconds, string messageTitle, string messageBody)
	{
		// messageTitle is passed as both the first and the last text argument.
		AndroidNotificationConfiguration androidNotificationConfiguration = new AndroidNotificationConfiguration(delayInSeconds, messageTitle, messageBody, messageTitle);
		androidNotificationConfiguration.smallIcon = "ic_gcm_notification";
		androidNotificationConfiguration.groupKey = "Reminders";
		if (_summarize)
		{
			_summarize = false;
			androidNotificationConfiguration.isGroupSummary = true;
		}
		// The title and body travel as JSON in extraData so onLocalNotificationReceivedEvent can
		// rebuild the dictionary on delivery.
		string extraData = NotificationService.NotificationExtraDataJsonFromDetails(messageTitle, messageBody);
		androidNotificationConfiguration.extraData = extraData;
		// Chains reminders: the first call cancels -1; if it returns 5, the next call cancels 5.
		androidNotificationConfiguration.cancelsNotificationId = _lastMessageId;
		int num = EtceteraAndroid.scheduleNotification(androidNotificationConfiguration);
		// -1 means scheduling failed; state is left as it was, so the next notification still
		// cancels the previous id.
		if (num != -1)
		{
			_lastMessageId = num;
			_messageIds.Add(num);
			writeMessageIdListToPlayerPrefs();
		}
	}

	public void RequestAppReview()
	{
	}

	/// <summary>
	/// Each handler is removed before being added, so calling Init more than once leaves one
	/// subscription per event.
	/// </summary>
	private void GcmCallbackRegistration()
	{
		GoogleCloudMessagingManager.notificationReceivedEvent -= notificationReceivedEvent;
		GoogleCloudMessagingManager.registrationSucceededEvent -= registrationSucceededEvent;
		GoogleCloudMessagingManager.unregistrationFailedEvent -= unregistrationFailedEvent;
		GoogleCloudMessagingManager.registrationFailedEvent -= registrationFailedEvent;
		GoogleCloudMessagingManager.unregistrationSucceededEvent -= unregistrationSucceededEvent;
		GoogleCloudMessagingManager.notificationReceivedEvent += notificationReceivedEvent;
		GoogleCloudMessagingManager.registrationSucceededEvent += registrationSucceededEvent;
		GoogleCloudMessagingManager.unregistrationFailedEvent += unregistrationFailedEvent;
		GoogleCloudMessagingManager.registrationFailedEvent += registrationFailedEvent;
		GoogleCloudMessagingManager.unregistrationSucceededEvent += unregistrationSucceededEvent;
	}

	private void notificationReceivedEvent(Dictionary<string, object> dict)
	{
		ReceivedNotification receivedNotification = new ReceivedNotification(ReceivedNotificationType.Remote, dict);
		receivedNotification.logSelf();
		receivedNotification.ReportToService();
	}

	private void registrationSucceededEvent(string registrationId)
	{
		_registrationId = registrationId;
		// _registrationId is set first because NotificationService.onRegistration reads
		// RegistrationId from inside this event.
		ServiceManager.NotificationService.RegistrationRecievedEvent.Invoke();
	}

	private void unregistrationFailedEvent(string error)
	{
		Log.Info(this, string.Format("<color=#00CC99>{0} -> unregistrationFailedEvent(error = {1});</color>", GetType(), error));
	}

	private void registrationFailedEvent(string error)
	{
		Log.Info(this, string.Format("<color=#00CC99>{0} -> registrationFailedEvent(error = {1});</color>", GetType(), error));
	}

	private void unregistrationSucceededEvent()
	{
		Log.Info(this, string.Format("<color=#00CC99>{0} -> unregistrationSucceededEvent();</color>", GetType()));
	}

	private void GcmCheckForNotifications()
	{
		GoogleCloudMessaging.checkForNotifications();
	}

	private void EtcCallbackRegistration()
	{
		EtceteraAndroidManager.notificationReceivedEvent -= onLocalNotificationReceivedEvent;
		EtceteraAndroidManager.notificationReceivedEvent += onLocalNotificationReceivedEvent;
	}

	/// <summary>
	/// extraData is the JSON written by ScheduleDelayedNotification; null or empty input is logged
	/// and dropped.
	/// </summary>
	private void onLocalNotificationReceivedEvent(string extraData)
	{
		if (string.IsNullOrEmpty(extraData))
		{
			Log.Warning(this, "AndroidPrime31NotificationSystem: Notification with no extraData received.");
			return;
		}
		IDictionary<string, object> body = NotificationService.NotificationDictionaryFromExtraDataJson(extraData);
		ReceivedNotification receivedNotification = new ReceivedNotification(ReceivedNotificationType.Local, (IDictionary)body);
		receivedNotification.logSelf();
		receivedNotification.ReportToService();
	}

	/// <summary>
	/// Example: "12,15,x" yields ids 12 and 15, a warning for "x", and _lastMessageId 15. With no
	/// stored key the text is empty, Split returns one empty element, and that element is logged as
	/// a non-integer id.
	/// </summary>
	private void readMessageIdListFromPlayerPrefs()
	{
		string text = string.Empty;
		if (PlayerPrefs.HasKey("sheduled_notification_ids"))
		{
			text = PlayerPrefs.GetString("sheduled_notification_ids");
			PlayerPrefs.DeleteKey("sheduled_notification_ids");
		}
		else if (PlayerPrefs.HasKey("scheduled_notification_ids"))
		{
			text = PlayerPrefs.GetString("scheduled_notification_ids");
		}
		char[] separator = new char[1] { ',' };
		string[] array = text.Split(separator);
		_messageIds.Clear();
		for (int i = 0; i < array.Length; i++)
		{
			int result;
			if (int.TryParse(array[i], out result))
			{
				_messageIds.Add(result);
			}
			else
			{
				Log.Warning(this, string.Format("Found non-integer notification id '{0}'", array[i]));
			}
		}
		if (_messageIds.Count > 0)
		{
			_lastMessageId = _messageIds[_messageIds.Count - 1];
		}
		else
		{
			_lastMessageId = -1;
		}
	}

	/// <summary>
	/// Example: ids 12 and 15 are stored as "12,15"; an empty list deletes the key instead of
	/// storing an empty string.
	/// </summary>
	private void writeMessageIdListToPlayerPrefs()
	{
		string text = null;
		foreach (int messageId in _messageIds)
		{
			text = ((text != null) ? (text + "," + messageId) : messageId.ToString());
		}
		if (text != null)
		{
			PlayerPrefs.SetString("scheduled_notification_ids", text);
		}
		else if (PlayerPrefs.HasKey("scheduled_notification_ids"))
		{
			PlayerPrefs.DeleteKey("scheduled_notification_ids");
		}
	}
}
