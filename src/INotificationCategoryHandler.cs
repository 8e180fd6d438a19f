/*
 * Turns dynamic-delay notification data into a list of dispatch entries.
 */
using System.Collections.Generic;
using UnityEngine;


public interface INotificationCategoryHandler
{
	List<NotificationDispatchInfo> SetupNotifications(DynamicDelayNotificationData data);
}
