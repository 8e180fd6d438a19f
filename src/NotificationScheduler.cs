/*
 * Builds the full set of local notifications and hands them to a notification system.
 * ScheduleLocalNotifications clears everything already scheduled and adds fixed-delay
 * notifications from config, localized with the player's favourite creature. It then asks each
 * registered category handler for dynamic notifications, sorts all by delay and schedules them.
 * The constructor creates the chest handler, which registers itself through
 * ServiceManager.NotificationService. A developer flag adds a summary notification listing every
 * delay.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class NotificationScheduler
{
    private readonly INotificationSystem                                  _notificationSystem;
    private readonly Dictionary<NotificationCategory, INotificationCategoryHandler> _notificationHandlersByCategory = new Dictionary<NotificationCategory, INotificationCategoryHandler>();

    public NotificationScheduler( INotificationSystem notificationSystem )
    {
        // A null system is replaced by a StubNotificationSystem, so later calls need no null
        // check.
        if( notificationSystem != null ) _notificationSystem = notificationSystem;
        else                              _notificationSystem = new StubNotificationSystem();

        // Constructing the handler registers it through the notification service; no reference is
        // kept here.
        ChestNotificationHandler chestHandler = new ChestNotificationHandler();
    }

    /// <summary>
    /// Add a specific game system that has custom notifications its responsible for
    /// </summary>
    /// <param name="category"></param>
    /// <param name="handler"></param>
    public void RegisterNotificationCategory( NotificationCategory category, INotificationCategoryHandler handler )
    {
        // Registering a category again replaces the earlier handler.
        if( _notificationHandlersByCategory != null )
            _notificationHandlersByCategory[category] = handler;
    }

    public void ScheduleLocalNotifications()
    {
        _notificationSystem.ClearAllNotifications();

        // Account for non-dynamic notifications (like 7 an 30 day notifications)
        List<NotificationDispatchInfo> dispatchList = new List<NotificationDispatchInfo>();
        foreach( FixedDelayNotificationData data in LocalNotificationConfig.Instance.FixedDelayNotifications )
        {
            int scalar;
            // This turns hours into minutes for testing, when wanting to simulate minutes
            if( ServiceManager.NotificationService.TreatDataHoursAsTimeMinutes ) scalar = 60;
            else                                                                 scalar = 3600;
            // E.g. 24 hours gives 86400 seconds, or 1440 with the hours-as-minutes switch on.
            int delay = data.DelayInHours * scalar;  // Convert hours to seconds
            string title = checkAnimalKey(data.TitleMessage);
            string msg = checkAnimalKey(data.BodyMessage);

            dispatchList.Add(new NotificationDispatchInfo(delay, title, msg));
        }

        // Add notifications from the registered category handlers
        foreach( DynamicDelayNotificationData dynamicData in LocalNotificationConfig.Instance.DynamicDelayNotifications )
        {
            // Categories with no handler, or a null one, are skipped.
            if( _notificationHandlersByCategory.ContainsKey(dynamicData.Category) == false ) continue;
            INotificationCategoryHandler handler = _notificationHandlersByCategory[dynamicData.Category];
            if( handler == null ) continue;
            List<NotificationDispatchInfo> dynamicDispatchNotifications = handler.SetupNotifications(dynamicData);
            if( dynamicDispatchNotifications != null ) //Handlers can return nulls
            {
                dispatchList.AddRange(dynamicDispatchNotifications);
            }
        }

        // Sorted ascending by delay; OrderBy is stable, so equal delays keep insertion order, with
        // fixed notifications before dynamic ones.
        IOrderedEnumerable<NotificationDispatchInfo> orderedNotifications  = dispatchList.OrderBy((info) => info.DelayInSeconds);
        bool                                         showImmediateDisplay  = ServiceManager.NotificationService.ShowImmediateNotification;
        string                                       notificationTimeString = string.Empty;

        //Send the notifications to the notification displayer
        foreach( NotificationDispatchInfo dispatchInfo in orderedNotifications )
        {
            _notificationSystem.ScheduleDelayedNotification(dispatchInfo.DelayInSeconds, dispatchInfo.Title, dispatchInfo.Message);
            // Each delay appends a short label to the summary text, e.g. "2:05 4h ".
            if( showImmediateDisplay ) notificationTimeString += GetDelayInTinyFormat(dispatchInfo.DelayInSeconds);
        }
        // Only enabled by developers, display a list of notifications to help test
        if( showImmediateDisplay ) _notificationSystem.ScheduleDelayedNotification(3, "Notification Times",  notificationTimeString);

    }

    /// <summary>
    /// Formats a delay compactly, truncating minutes and hours: 45 gives "45s ", 125 gives "2:05 ",
    /// 600 gives "10m " and 7200 gives "2h ".
    /// </summary>
    public static string GetDelayInTinyFormat( int totalSeconds )
    {
        if     ( totalSeconds < 60 )    return string.Format("{0}s ", totalSeconds);
        else if( totalSeconds < 60 * 5) return string.Format("{0}:{1} ", totalSeconds / 60, (totalSeconds % 60).ToString("D2"));
        else if( totalSeconds < 3600 )  return string.Format("{0}m ", totalSeconds / 60);
        else                            return string.Format("{0}h ", totalSeconds / 3600);
    }

    private static string checkAnimalKey( string baseKey )
    {
        string favCreature        = null;
        string text               = null;
        string favCreatureLocated = PlayerState.GetFavoriteCreatureLocalized();
        favCreature = PlayerState.GetFavoriteCreature();

        if( string.IsNullOrEmpty(favCreature) || favCreature.Length < 6 )
        {
            text = Localizer.Key(baseKey, favCreatureLocated);
        }
        else
        {
            // Drops the first six characters and lower-cases the rest to form a key suffix, e.g.
            // "AbcdefLion" gives "_lion"; names shorter than six use the base key.
            string key = "_" + favCreature.Remove(0, 6).ToLower();
            text = Localizer.Key(baseKey + key, favCreatureLocated);

            // A result starting with "*" plus the base key is treated as the variant key being
            // absent, so the plain key is used instead.
            if( text.StartsWith("*" + baseKey) ) text = Localizer.Key(baseKey, favCreatureLocated);
        }

        return text;
    }
}
