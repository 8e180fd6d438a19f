// Stand-in for the Prime31 push plugin (Prime31.GoogleCloudMessaging, GoogleCloudMessagingManager): no push service here, so registration never answers.
using System;
using System.Collections.Generic;

namespace Prime31
{
    public static class GoogleCloudMessaging
    {
        public static void register(string gcmSenderId)
        {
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
