// Stand-in for the Prime31 push plugin (Prime31.GoogleCloudMessaging, GoogleCloudMessagingManager): no push service here;
// register answers at once with a local token for the sender, as the plugin's success event would, and no push ever arrives.
using System;
using System.Collections.Generic;

namespace Prime31
{
    public static class GoogleCloudMessaging
    {
        public static void register(string gcmSenderId)
        {
            GoogleCloudMessagingManager.registrationSucceededEvent?.Invoke("local-" + gcmSenderId);
        }

        public static void checkForNotifications()
        {
        }
    }

    public static class GoogleCloudMessagingManager
    {
        public static Action<Dictionary<string, object>> notificationReceivedEvent;
        public static Action<string> registrationSucceededEvent;
        public static Action<string> registrationFailedEvent;
        public static Action unregistrationSucceededEvent;
        public static Action<string> unregistrationFailedEvent;
    }
}
