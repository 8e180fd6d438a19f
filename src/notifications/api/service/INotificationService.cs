using System;
using notifications.api;

namespace notifications.api.service
{
	/// <summary>
	/// Schedules local notifications and handles push registration.
	/// </summary>
	public interface INotificationService
	{
		/// <summary>
		/// The returned id is what CancelNotification takes.
		/// </summary>
		int SendNotification(NotificationWrapper wrapper);
       
		/// <summary>
		/// Repeats at the given interval until cancelled by id.
		/// </summary>
		int SendRepeatingNotification(NotificationWrapper wrapper, RepeatInterval repeatInterval);

        void CancelNotification(int id);

        /// <summary>
        /// Clears notifications already delivered, as distinct from scheduled ones cancelled by
        /// CancelAllLocalNotifications.
        /// </summary>
        void ClearNotifications();

		void CancelAllLocalNotifications();

		NotificationInfo GetNotificationInfo();

        /// <summary>
        /// Registers for remote notifications, calling back with the push token
        /// </summary>
        void RegisterForRemoteNotifications(Action<string> registeredCallback);

        /// <summary>
        /// Unregisters for remote notifications
        /// </summary>
        void UnregisterForRemoteNotifications();

        /// <summary>
        /// Gets the currently cached push token of the user, returns null or empty if no token
        /// has been recieved
        /// </summary>
		string GetPushToken();
	}
}
