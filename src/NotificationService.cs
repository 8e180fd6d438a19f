/*
 * Coordinates notifications for the game. OnLaunch creates the platform system
 * (AndroidPrime31NotificationSystem here) and its scheduler, and must precede Init, which sets up
 * the system according to its Strategy. OnApplicationPause clears shown notifications and, when
 * the app is pausing, schedules local reminders. Permission and the player's choice are kept in
 * PlayerPrefs, the device token is sent to M3AClient when that choice changes or registration
 * completes, and soft opt-in prompts are rate-limited per context with counters and one shared
 * timestamp. Delivered notifications are collected in memory through OnReceiveNotification.
 */
using System;
using System.Collections.Generic;
using gs;
using gs.data;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class NotificationService : MonoBehaviour
{
	private const string NULL_SYSTEM_ERROR = "Notification system is null. Either Init() hasn't been called yet or CreateNotificationSystem() failed to create a notification system for this platform.";

	/// <summary>
	/// Assigned in OnLaunch; members that use it check for null first, except OnLaunch itself.
	/// </summary>
	private INotificationSystem _notificationSystem;

	/// <summary>
	/// Created on the first OnReceiveNotification; entries are only added.
	/// </summary>
	private List<ReceivedNotification> _receivedNotifications;

	private NotificationScheduler _scheduler;

	/// <summary>
	/// Fired by the platform system once a registration id exists; Init registers onRegistration on
	/// it.
	/// </summary>
	public LANVANIAEvent RegistrationRecievedEvent = new LANVANIAEvent();

	/// <summary>
	/// Device-level permission, separate from the player's choice in NotificationsEnabled; set by
	/// Init for AlwaysEnabled and by TryEnableNotificationsOnDevice.
	/// </summary>
	public bool NotificationsPermittedOnDevice
	{
		get
		{
			return PlayerPrefsUtil.GetBool("permitted_notifications", false);
		}
		private set
		{
			PlayerPrefsUtil.SetBool("permitted_notifications", value);
		}
	}

	public bool NotificationsEnabled
	{
		get
		{
			bool @bool = PlayerPrefsUtil.GetBool("notifications_enabled", false);
			return @bool;
		}
		set
		{
			// The previous value is read before the write so the token is sent only on a real
			// change.
			bool @bool = PlayerPrefsUtil.GetBool("notifications_enabled", false);
			PlayerPrefsUtil.SetBool("notifications_enabled", value);
			if (value)
			{
				// Enabling without device permission starts platform registration; the token is
				// later sent by onRegistration.
				if (!NotificationsPermittedOnDevice)
				{
					TryEnableNotificationsOnDevice();
				}
				else if (string.IsNullOrEmpty(RegistrationId))
				{
					// Permitted but not yet registered: the player is told to allow notifications
					// in settings, and no token is sent.
					MenuManager.ShowWarning(Localizer.Key("notification_opt_in_title"), Localizer.Key("notification_opt_in_settings"), WarningController.ButtonCategories.Okay);
				}
				else if (@bool != value)
				{
					ServiceManager.M3AClient.SetIdentifier(ClientRecordType.deviceToken, RegistrationId);
				}
			}
			else if (@bool != value)
			{
				// Disabling replaces the server-side token with "unregistered".
				ServiceManager.M3AClient.SetIdentifier(ClientRecordType.deviceToken, "unregistered");
			}
		}
	}

	public string GetNotificationOptInMessage(NotificationOptInContext context)
	{
		string result = string.Empty;
		switch (context)
		{
		case NotificationOptInContext.CHEST_COLLECTED:
			result = Localizer.Key("notification_opt_in_chests");
			break;
		case NotificationOptInContext.EVENT:
			result = Localizer.Key("notification_opt_in_events");
			break;
		case NotificationOptInContext.OUT_OF_LIVES:
			result = Localizer.Key("notification_opt_in_lives");
			break;
		case NotificationOptInContext.LEVEL:
		// LEVEL and any unlisted context share the general text.
		default:
			result = Localizer.Key("notification_opt_in_general");
			break;
		}
		return result;
	}

	public string RegistrationId
	{
		get
		{
			// Stays null when no system exists, so ShowRegistrationIdDialog shows its fallback
			// warning.
			string result = null;
			if (_notificationSystem != null)
			{
				result = _notificationSystem.RegistrationId;
			}
			else
			{
				Log.Warning(this, "Notification system is null. Either Init() hasn't been called yet or CreateNotificationSystem() failed to create a notification system for this platform.");
			}
			return result;
		}
	}

	public bool ShowImmediateNotification { get; set; }

	public bool TreatDataHoursAsTimeMinutes { get; set; }

	public void OnLaunch()
	{
		_notificationSystem = CreateNotificationSystem();
		_notificationSystem.OnLaunch();
		// Both flags are copied from LocalNotificationConfig once per launch.
		ShowImmediateNotification = LocalNotificationConfig.Instance.ShowImmediateNotification;
		TreatDataHoursAsTimeMinutes = LocalNotificationConfig.Instance.TreatDataHoursAsTimeMinutes;
		// The scheduler is given the same system instance, so its reminders go through that
		// system's id tracking.
		_scheduler = new NotificationScheduler(_notificationSystem);
	}

	/// <summary>
	/// Call after OnLaunch; without a system it only logs a warning.
	/// </summary>
	public void Init()
	{
		if (_notificationSystem != null)
		{
			RegistrationRecievedEvent.Register(onRegistration);
			switch (_notificationSystem.Strategy)
			{
			case NotificationOptInStrategy.None:
				break;
			case NotificationOptInStrategy.AlwaysEnabled:
				NotificationsPermittedOnDevice = true;
				// Defaults to true, so a player who never chose counts as enabled.
				NotificationsEnabled = PlayerPrefsUtil.GetBool("notifications_enabled", true);
				_notificationSystem.Init();
				// Clears notifications left over from the previous session once the platform is
				// initialised.
				_notificationSystem.ClearAllNotifications();
				break;
			case NotificationOptInStrategy.SoftRequest:
				// The platform is initialised only if the player already permitted notifications;
				// otherwise TryEnableNotificationsOnDevice does it later.
				if (NotificationsPermittedOnDevice)
				{
					_notificationSystem.Init();
					_notificationSystem.ClearAllNotifications();
				}
				NotificationsEnabled = PlayerPrefsUtil.GetBool("notifications_enabled", false);
				break;
			default:
				Log.Debug(this, "Value NotificationService._notificationSystem.Strategy = '" + _notificationSystem.Strategy + "' not implemented.");
				break;
			}
		}
		else
		{
			Log.Warning(this, "CreateNotificationSystem() failed to create a notification system for this platform.");
		}
	}

	internal void OnApplicationPause(bool paused)
	{
		if (_notificationSystem != null && NotificationsPermittedOnDevice)
		{
			// Runs on both pause and resume, so reminders are cleared whenever the app returns and
			// exist only while it is paused.
			_notificationSystem.ClearAllNotifications();
			if (_scheduler != null && paused && NotificationsEnabled)
			{
				_scheduler.ScheduleLocalNotifications();
			}
		}
		else
		{
			Log.Warning(this, "Notifications not yet permitted on this device!");
		}
	}

	public void RegisterNotificationCategory(NotificationCategory category, INotificationCategoryHandler handler)
	{
		if (_scheduler != null)
		{
			_scheduler.RegisterNotificationCategory(category, handler);
		}
	}

	/// <summary>
	/// Returns true when the caller should show the opt-in prompt; only SoftRequest systems with
	/// notifications still disabled qualify. Every qualifying call is counted, and isForced
	/// bypasses the rate limits but is still recorded.
	/// </summary>
	public bool CheckAndTriggerNotificationOptIn(NotificationOptInContext context, bool isForced = false)
	{
		bool result = false;
		if (_notificationSystem != null && _notificationSystem.Strategy == NotificationOptInStrategy.SoftRequest && !NotificationsEnabled)
		{
			RecordCheck(context);
			if (isForced || IsNotificationAvailable(context))
			{
				RecordNotification(context);
				result = true;
			}
		}
		return result;
	}

	public void RequestAppReview()
	{
		if (_notificationSystem != null)
		{
			_notificationSystem.RequestAppReview();
		}
	}

	/// <summary>
	/// Suffix for per-context PlayerPrefs keys; an unlisted context gets an empty suffix and so
	/// uses the bare key names.
	/// </summary>
	public string toKey(NotificationOptInContext context)
	{
		string result = string.Empty;
		switch (context)
		{
		case NotificationOptInContext.CHEST_COLLECTED:
			result = "_chests";
			break;
		case NotificationOptInContext.EVENT:
			result = "_events";
			break;
		case NotificationOptInContext.OUT_OF_LIVES:
			result = "_lives";
			break;
		case NotificationOptInContext.LEVEL:
			result = "_levels";
			break;
		default:
			Log.Debug(this, "No suffix for this context.");
			break;
		}
		return result;
	}

	/// <summary>
	/// LEVEL returns 0, but IsNotificationAvailable never uses a cycle count for LEVEL.
	/// </summary>
	public int toCycleCount(NotificationOptInContext context)
	{
		int result = 0;
		switch (context)
		{
		case NotificationOptInContext.CHEST_COLLECTED:
			result = GameConfig.instance.NotificationOptIn.ChestCollectReminderCount;
			break;
		case NotificationOptInContext.EVENT:
			result = GameConfig.instance.NotificationOptIn.EventReminderCount;
			break;
		case NotificationOptInContext.OUT_OF_LIVES:
			result = GameConfig.instance.NotificationOptIn.ZeroLivesReminderCount;
			break;
		}
		return result;
	}

	public void RecordCheck(NotificationOptInContext context)
	{
		string key = toKey(context);
		// LEVEL checks are not counted; its count key instead holds the level reached at the last
		// prompt (see RecordNotification).
		switch (context)
		{
		case NotificationOptInContext.CHEST_COLLECTED:
		case NotificationOptInContext.EVENT:
		case NotificationOptInContext.OUT_OF_LIVES:
			PlayerPrefsUtil.IncrementInt("notification_opt_count" + key, 1);
			break;
		}
	}

	public bool IsNotificationAvailable(NotificationOptInContext context)
	{
		bool result = false;
		string key = toKey(context);
		NotificationOptInConfig notificationOptIn = GameConfig.instance.NotificationOptIn;
		// One millisecond is 10,000 DateTime ticks, so the cooldown is converted to ticks to
		// compare with DateTime.Now.Ticks.
		long num = notificationOptIn.OptInCooldownInMilliseconds * 10000L;
		// The timestamp key has no context suffix, so a prompt in any context starts the cooldown
		// for all of them.
		long @long = PlayerPrefsUtil.GetLong("notification_opt_ts", 0L);
		int @int = PlayerPrefs.GetInt("notification_opt_requested" + key);
		int int2 = PlayerPrefs.GetInt("notification_opt_count" + key);
		Log.Debug(this, string.Format("notification opt in check: {0}, requested: {1}, count: {2}, timestamp: {3}", context.ToString(), @int, int2, @long));
		if (@long + num <= DateTime.Now.Ticks && @int < notificationOptIn.MaxRequests)
		{
			switch (context)
			{
			case NotificationOptInContext.LEVEL:
				if (PlayerState.MaxLevelCompleted >= notificationOptIn.LevelToRequest)
				{
					// Example: LevelToRequest 10 and LevelsToNext 5; the first prompt is allowed
					// from level 10, and after a prompt at level 12 the next needs level 17.
					result = PlayerState.MaxLevelCompleted >= notificationOptIn.LevelToRequest && (int2 == 0 || PlayerState.MaxLevelCompleted - int2 >= notificationOptIn.LevelsToNext);
				}
				break;
			case NotificationOptInContext.OUT_OF_LIVES:
			case NotificationOptInContext.CHEST_COLLECTED:
			case NotificationOptInContext.EVENT:
			{
				int num2 = toCycleCount(context);
				// RecordCheck runs first, so the count starts at 1; with a cycle of 3, the 3rd,
				// 6th and 9th checks pass.
				result = int2 % num2 == 0;
				break;
			}
			default:
				Log.Warning(this, "Unhandled notification opt in context: " + context.ToString());
				break;
			}
		}
		return result;
	}

	public void RecordNotification(NotificationOptInContext context)
	{
		string key = toKey(context);
		PlayerPrefsUtil.IncrementInt("notification_opt_requested" + key, 1);
		// Stored even for forced prompts, restarting the shared cooldown.
		PlayerPrefsUtil.SetLong("notification_opt_ts", DateTime.Now.Ticks);
		switch (context)
		{
		case NotificationOptInContext.LEVEL:
			PlayerPrefs.SetInt("notification_opt_count" + key, PlayerState.MaxLevelCompleted);
			break;
		}
	}

	/// <summary>
	/// Starts platform registration and marks the device permitted; the flag is set even when no
	/// system exists.
	/// </summary>
	private void TryEnableNotificationsOnDevice()
	{
		if (NotificationsPermittedOnDevice)
		{
			Log.Warning(this, "Notifications already enabled.");
			return;
		}
		if (_notificationSystem != null)
		{
			_notificationSystem.Init();
		}
		else
		{
			Log.Warning(this, "Notification system is null. Either Init() hasn't been called yet or CreateNotificationSystem() failed to create a notification system for this platform.");
		}
		NotificationsPermittedOnDevice = true;
	}

	public void ShowRegistrationIdDialog()
	{
		if (RegistrationId == null)
		{
			MenuManager.ShowWarning("No registration id found. notesPermitted: " + NotificationsPermittedOnDevice);
			return;
		}
		string title = "Registration Id";
		string registrationId = RegistrationId;
		// The popup is given a read-only InputField over its message label so the id can be
		// selected and copied; dismissing the popup destroys that InputField.
		GameObject gameObject = MenuManager.PushMenu("WarningPopup", true);
		if (gameObject != null && gameObject.GetComponent<WarningController>() != null)
		{
			WarningController component = gameObject.GetComponent<WarningController>();
			InputField inputField = component.gameObject.GetComponent<InputField>();
			if (inputField == null)
			{
				inputField = component.gameObject.AddComponent<InputField>();
			}
			Action callback = delegate
			{
				if (inputField != null)
				{
					Object.Destroy(inputField);
				}
			};
			component.Show(title, registrationId, WarningController.ButtonCategories.Okay, callback);
			inputField.image = component.GetComponentInChildren<Image>();
			inputField.lineType = InputField.LineType.MultiLineNewline;
			inputField.textComponent = component.MessageLabel.Label;
			inputField.text = registrationId;
			inputField.readOnly = true;
		}
	}

	/// <summary>
	/// Same selectable-text technique as ShowRegistrationIdDialog, for any title and message.
	/// </summary>
	private void ShowAndHackWarningIntoShowingSelectableMessage(string title, string message)
	{
		GameObject gameObject = MenuManager.PushMenu("WarningPopup", true);
		if (gameObject != null && gameObject.GetComponent<WarningController>() != null)
		{
			WarningController component = gameObject.GetComponent<WarningController>();
			InputField inputField = component.gameObject.GetComponent<InputField>();
			if (inputField == null)
			{
				inputField = component.gameObject.AddComponent<InputField>();
			}
			Action callback = delegate
			{
				if (inputField != null)
				{
					Object.Destroy(inputField);
				}
			};
			component.Show(title, message, WarningController.ButtonCategories.Okay, callback);
			inputField.image = component.GetComponentInChildren<Image>();
			inputField.lineType = InputField.LineType.MultiLineNewline;
			inputField.textComponent = component.MessageLabel.Label;
			inputField.text = message;
			inputField.readOnly = true;
		}
	}

	/// <summary>
	/// Asks the platform to deliver pending notifications, which arrive through
	/// OnReceiveNotification, then logs everything collected so far without clearing it.
	/// </summary>
	public void CheckAndReportNotifications()
	{
		if (NotificationsPermittedOnDevice)
		{
			if (_notificationSystem != null)
			{
				_notificationSystem.CheckAndReportNotifications();
			}
			else
			{
				Log.Warning(this, "Notification system is null. Either Init() hasn't been called yet or CreateNotificationSystem() failed to create a notification system for this platform.");
			}
			if (_receivedNotifications != null && _receivedNotifications.Count > 0)
			{
				Log.Info(this, string.Format("<color=#00ff00>{0} -> CheckAndReportNotifications(), _receivedNotifications.Count = {1}</color>", GetType(), _receivedNotifications.Count));
				{
					foreach (ReceivedNotification receivedNotification in _receivedNotifications)
					{
						receivedNotification.logSelf();
					}
					return;
				}
			}
			Log.Info(this, string.Format("<color=#ff0000>{0} -> CheckAndReportNotifications(), _receivedNotifications.Count = {1}</color>", GetType(), (_receivedNotifications != null) ? _receivedNotifications.Count : 0));
		}
		else
		{
			Log.Warning(this, "Notifications not yet permitted on this device!");
		}
	}

	/// <summary>
	/// Reached through ReceivedNotification.ReportToService from every platform implementation.
	/// </summary>
	public void OnReceiveNotification(ReceivedNotification receivedNotification)
	{
		if (_receivedNotifications == null)
		{
			_receivedNotifications = new List<ReceivedNotification>();
		}
		_receivedNotifications.Add(receivedNotification);
		Log.Warning(this, string.Format("<color=#ff00ff>{0} -> OnReceiveNotification(receivedNotification = {1}).</color>", GetType(), receivedNotification));
	}

	public static string NotificationExtraDataJsonFromDetails(string messageTitle, string messageBody)
	{
		Dictionary<string, object> data = NotificationDictionaryFromDetails(messageTitle, messageBody);
		string result = NotificationExtraDataJsonFromDictionary(data);
		return result;
	}

	/// <summary>
	/// This dictionary is what local notifications carry: it is turned into extraData JSON when
	/// scheduled and parsed back on delivery.
	/// </summary>
	public static Dictionary<string, object> NotificationDictionaryFromDetails(string messageTitle, string messageBody)
	{
		Dictionary<string, object> result = new Dictionary<string, object>
		{
			{ "alertAction", messageTitle },
			{ "applicationBadgeNumber", 0 },
			{ "alertBody", messageBody }
		};
		return result;
	}

	public static IDictionary<string, object> NotificationDictionaryFromExtraDataJson(string extraDataJson)
	{
		IDictionary<string, object> result = JSON.Parse<IDictionary<string, object>>(extraDataJson);
		return result;
	}

	public static string NotificationExtraDataJsonFromDictionary(IDictionary<string, object> extraDataDictionary)
	{
		string result = JSON.Stringify(extraDataDictionary);
		return result;
	}

	/// <summary>
	/// Always returns AndroidPrime31NotificationSystem, so OnLaunch does not check for null.
	/// </summary>
	private INotificationSystem CreateNotificationSystem()
	{
		INotificationSystem notificationSystem = null;
		notificationSystem = new AndroidPrime31NotificationSystem();
		return notificationSystem;
	}

	private void onRegistration()
	{
		// The token is sent and stored in PlayerPrefs only if the player has notifications
		// enabled.
		if (NotificationsEnabled && _notificationSystem != null)
		{
			ServiceManager.M3AClient.SetIdentifier(ClientRecordType.deviceToken, _notificationSystem.RegistrationId);
			PlayerPrefs.SetString("notification_token_id", _notificationSystem.RegistrationId);
		}
	}
}
