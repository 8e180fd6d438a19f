/*
 * Constructing this handler registers it with the notification service for ready park chests;
 * SetupNotifications returns null, which NotificationScheduler skips, so this category adds
 * nothing to the schedule.
 */
using System.Collections.Generic;

public class ChestNotificationHandler : INotificationCategoryHandler
{
    public ChestNotificationHandler()
    {
        ServiceManager.NotificationService.RegisterNotificationCategory(NotificationCategory.ParkChestReady, this);
    }

    public List<NotificationDispatchInfo> SetupNotifications( DynamicDelayNotificationData data )
    {
        List<NotificationDispatchInfo> dispatchInfo = null;
        return dispatchInfo;
    }
}
