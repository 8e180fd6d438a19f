using IDictionary = System.Collections.IDictionary;
using System;
using System.Collections.Generic;

using UnityEngine;
using notifications.api;


/// <summary>
/// Android system.
/// 
/// Inspiration from GCMSample for registration device and sender
/// https://developer.android.com/google/gcm/demos/gcmsample.html
/// </summary>
/// 
public class AndroidNotificationSystem : INotificationSystem
{
	/// <summary>
	/// The leading space in the sender id must stay.
	/// </summary>
	public const string LANVANIA_GCM_SENDER = " YOUR_GCM_SENDER_ID"; // dont believe the dashboard... the space is crucial, the dashboard says remove if needed - dont.
	private const int GS_APP_ID = 0; // placeholder: notification service app id

    private const string SCHEDULED_NOTIFICATIONS_PLAYER_PREFS_KEY = "scheduled_notification_ids";
    /// <summary>
    /// The old, misspelled key is still read once on launch so ids saved under it are migrated,
    /// then it is deleted.
    /// </summary>
    private const string OLD_SCHEDULED_NOTIFICATIONS_PLAYER_PREFS_KEY = "sheduled_notification_ids";

    private Notifications _notifications;
	private string _registrationId;

    private readonly List<int> _messageIds = new List<int>();

	#region Android 
    /******** Android SPECIFIC *******/
    const string ICON = "ic_gcm_notification";

	// Hmm please dont use me yet I am only a provision to send messages with categories for remote notifications
	// I believe that in GCM the categories are not attached to the registrations, however in APNS it is, if we 
	// split the two systems we will have to work a bit harder for this smoother API
	const string REMINDER_CATEGORY = "Reminders";
	#endregion Android 


    /// <summary>
    /// Android needs no opt-in prompt here, so notifications count as always enabled.
    /// </summary>
    public NotificationOptInStrategy Strategy
    {
        get { return NotificationOptInStrategy.AlwaysEnabled; }
    }

    public string RegistrationId
    {
        get 
        { 
            Log.Info (this, string.Format("<color=#ff00ff>{0} -> RegistrationId get, _registrationId = {1}</color>", this.GetType(), _registrationId));
            return _registrationId;
        }
    }

    public void OnLaunch ()
    {
        readMessageIdListFromPlayerPrefs();
    }

    /// <summary>
    /// Required NotificationService implementation
    /// 
    /// This is when we start the NotificationSystems ie... register for notifications and present the Opt In
    /// </summary>
    public void Init ()
	{
        Log.Info (this, string.Format("<color=#ff00ff>{0} -> LateSetup()</color>", this.GetType()));

        _notifications = new Notifications(GS_APP_ID);

		_notifications.RegisterForRemoteNotifications(onRegistered);
		
		// A token may already be cached, so registration is reported at once instead of waiting
		// for the callback. onRegistered may therefore run twice.
		string pushToken = _notifications.GetPushToken(); // this will cache in the notification wrapper, internally we are not going to the disk
        if (!string.IsNullOrEmpty (pushToken))
        {
            onRegistered(pushToken);          
        }
		
		// create the default channel for notifications
		_notifications.AndroidService.CreateDefaultChannel ("default", null);
	}

    /// <summary>
    /// Required NotificationService implementation
    /// 
    /// This clears all the local notifications that are scheduled - used when the delay notificaitons are processed and the app is open, 
    /// so we dont get duplicate notifications
    /// </summary>
    public void ClearAllNotifications ()
	{
        // Cancels only ids this class scheduled and persisted, then saves the empty list so they
        // are not cancelled again after a restart.
        if (_notifications != null)
        {
            foreach (int messageId in _messageIds)
            {
                _notifications.CancelNotification(messageId);
            }
            _messageIds.Clear();
            writeMessageIdListToPlayerPrefs();
        }
	}

    /// <summary>
    /// Required NotificationService implementation
    /// 
    /// This schedules the actual notification on the PNS it can be in the BG or foreground, its delegated to the implementation
    /// </summary>
    /// <param name="delayInSeconds">Delay in seconds.</param>
    /// <param name="messageTitle">Message title.</param>
    /// <param name="messageBody">Message body.</param>
    public void ScheduleDelayedNotification (int delayInSeconds, string messageTitle, string messageBody)
    {
        if(_notifications != null)
        {
            double secondsUntilDelivery = delayInSeconds;

            // Delivery time is in local time.
            DateTime deliveryTime = new DateTime(DateTime.Now.AddSeconds(secondsUntilDelivery).Ticks);

            NotificationWrapper notification = new NotificationWrapper (messageTitle, messageBody, deliveryTime);
            notification.AddAndroidImage (ICON);

            int messageId = _notifications.SendNotification (notification);
            // An id of -1 means scheduling failed, so it is not tracked for later cancelling.
            if (messageId != -1)
            {
                _messageIds.Add(messageId);
                writeMessageIdListToPlayerPrefs();
            }
        }
    }

    public void CheckAndReportNotifications () {}

    public void RequestAppReview () {}

    void notificationReceivedEvent(Dictionary<string, object> dict)
	{
		// A remote notification is built from the payload dictionary and passed to the service.
		ReceivedNotification notification = new ReceivedNotification(ReceivedNotificationType.Remote, dict); // notifcation return by value
		
		notification.logSelf();
		
		// send the notification... will be better if this is standardized for all subscribers as I implemented 
		// with IOS notifications
		notification.ReportToService();
	}

	
	/// <summary>
	/// Falls back to the cached token when the callback gives an empty one. An empty result keeps
	/// any earlier id and logs a failure, and only a non-empty id raises the registration event.
	/// </summary>
	private void onRegistered(string pushToken)
	{
        if (!String.IsNullOrEmpty (pushToken))
        {
            _registrationId = pushToken;
        }
        else if (_notifications != null)
        {
            _registrationId = _notifications.GetPushToken();
        }

        if (String.IsNullOrEmpty(_registrationId))
        {
            Log.Info (this, string.Format("<color=#00CC99>{0} -> registration failed</color>", this.GetType()));
        }
        else
        {
            ServiceManager.NotificationService.RegistrationRecievedEvent.Invoke();
        }
	}

    /// <summary>
    /// Local notifications carry their data as a JSON extra string, turned here into a dictionary.
    /// </summary>
    void onLocalNotificationReceivedEvent(string extraData)
    {
        if (string.IsNullOrEmpty(extraData))
        {
            Log.Warning(this, "AndroidPrime31NotificationSystem: Notification with no extraData received.");
        }
        else
        {
            IDictionary<string, object> dict = NotificationService.NotificationDictionaryFromExtraDataJson(extraData);
            ReceivedNotification notification = new ReceivedNotification(ReceivedNotificationType.Local, (IDictionary)dict);

            notification.logSelf();

            notification.ReportToService();
        }
	}

    /// <summary>
    /// The old key wins over the current one. The list is saved under the new key on the next
    /// write.
    /// </summary>
    private void readMessageIdListFromPlayerPrefs() 
    {
        string messageIds = string.Empty;

        if (PlayerPrefs.HasKey(OLD_SCHEDULED_NOTIFICATIONS_PLAYER_PREFS_KEY))
        {
            messageIds = PlayerPrefs.GetString(OLD_SCHEDULED_NOTIFICATIONS_PLAYER_PREFS_KEY);
            PlayerPrefs.DeleteKey(OLD_SCHEDULED_NOTIFICATIONS_PLAYER_PREFS_KEY);
        }
        else if(PlayerPrefs.HasKey(SCHEDULED_NOTIFICATIONS_PLAYER_PREFS_KEY))
        {
            messageIds = PlayerPrefs.GetString(SCHEDULED_NOTIFICATIONS_PLAYER_PREFS_KEY);
        }

        char[] s = { ',' };
        // With no stored value the empty string splits into one empty entry, which fails to parse
        // and logs a warning while the list stays empty.
        string[] messageIdStrings = messageIds.Split (s);

        _messageIds.Clear();

        foreach (string messageIdString in messageIdStrings)
        {
            int messageId;
            if (int.TryParse(messageIdString, out messageId))
            {
                _messageIds.Add(messageId);
            }
            else
            {
                Log.Warning(this, string.Format("Found non-integer notification id '{0}'", messageIdString));
            }
        }
    }

    /// <summary>
    /// Stored as comma-joined ids, for example 12,15,20. An empty list deletes the key instead of
    /// storing an empty string.
    /// </summary>
    private void writeMessageIdListToPlayerPrefs()
    {
        string messageIds = null;
        foreach (int messageId in _messageIds)
        {
            if (messageIds == null)
            {
                messageIds = messageId.ToString();
            }
            else
            {
                messageIds = messageIds + "," + messageId.ToString();
            }
        }
        if (messageIds != null)
        {
            PlayerPrefs.SetString(SCHEDULED_NOTIFICATIONS_PLAYER_PREFS_KEY, messageIds);
        }
        else if (PlayerPrefs.HasKey(SCHEDULED_NOTIFICATIONS_PLAYER_PREFS_KEY))
        {
            PlayerPrefs.DeleteKey(SCHEDULED_NOTIFICATIONS_PLAYER_PREFS_KEY);
        }
    }
}
