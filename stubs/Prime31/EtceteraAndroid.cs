// Stand-in for the Prime31 Android utilities plugin (Prime31.EtceteraAndroid, AndroidNotificationConfiguration, EtceteraAndroidManager): local notifications kept in a list.
using System;
using System.Collections.Generic;

namespace Prime31
{
    public static class EtceteraAndroid
    {
        static int _lastId;

        /// <summary>The notifications scheduled and not cancelled, in order.</summary>
        public static readonly List<AndroidNotificationConfiguration> scheduledNotifications = new List<AndroidNotificationConfiguration>();

        /// <summary>Keeps the notification and returns its id (never -1).</summary>
        public static int scheduleNotification(AndroidNotificationConfiguration config)
        {
            config.requestCode = ++_lastId;
            scheduledNotifications.Add(config);
            return config.requestCode;
        }

        public static void cancelNotification(int notificationId)
        {
            scheduledNotifications.RemoveAll(n => n.requestCode == notificationId);
        }

        /// <summary>None has fired: no time passes on a device here.</summary>
        public static void checkForNotifications()
        {
        }
    }

    public class AndroidNotificationConfiguration
    {
        public long secondsFromNow;
        public string title;
        public string subtitle;
        public string tickerText;
        public string smallIcon;
        public string groupKey;
        public bool isGroupSummary;
        public string extraData;
        public int cancelsNotificationId = -1;
        public int requestCode;

        public AndroidNotificationConfiguration(long secondsFromNow, string title, string subtitle, string tickerText)
        {
            this.secondsFromNow = secondsFromNow;
            this.title = title;
            this.subtitle = subtitle;
            this.tickerText = tickerText;
        }
    }

    public static class EtceteraAndroidManager
    {
        /// <summary>Raised with the notification's extraData when one is opened.</summary>
        public static Action<string> notificationReceivedEvent;
    }
}
