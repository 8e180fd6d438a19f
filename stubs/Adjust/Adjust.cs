// Stand-in for the Adjust attribution SDK (com.adjust.sdk): keeps what it is sent, sends nothing.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace com.adjust.sdk
{
    public class Adjust : MonoBehaviour
    {
        public static AdjustConfig startedConfig;
        public static readonly List<AdjustEvent> trackedEvents = new List<AdjustEvent>();
        public static readonly Dictionary<string, string> sessionCallbackParameters = new Dictionary<string, string>();

        /// <summary>
        /// Only stores the config, unlike the Adjust SDK, whose start begins tracking sessions;
        /// none of the config's delegates is ever called in this stub.
        /// </summary>
        public static void start(AdjustConfig config)
        {
            startedConfig = config;
        }

        public static void trackEvent(AdjustEvent adjustEvent)
        {
            trackedEvents.Add(adjustEvent);
        }

        public static void addSessionCallbackParameter(string key, string value)
        {
            sessionCallbackParameters[key] = value;
        }
    }

    public class AdjustConfig
    {
        public readonly string appToken;
        public readonly AdjustEnvironment environment;
        public bool sendInBackground;
        public bool launchDeferredDeeplink;
        public AdjustLogLevel logLevel;
        public Action<AdjustEventSuccess> eventSuccessDelegate;
        public Action<AdjustEventFailure> eventFailureDelegate;
        public Action<AdjustSessionSuccess> sessionSuccessDelegate;
        public Action<AdjustSessionFailure> sessionFailureDelegate;
        public Action<string> deferredDeeplinkDelegate;
        public Action<AdjustAttribution> attributionChangedDelegate;
        public Action<string> logDelegate;

        public AdjustConfig(string appToken, AdjustEnvironment environment)
        {
            this.appToken = appToken;
            this.environment = environment;
        }

        public void setSendInBackground(bool value) { sendInBackground = value; }
        public void setLaunchDeferredDeeplink(bool value) { launchDeferredDeeplink = value; }
        public void setLogLevel(AdjustLogLevel value) { logLevel = value; }
        public void setEventSuccessDelegate(Action<AdjustEventSuccess> value) { eventSuccessDelegate = value; }
        public void setEventFailureDelegate(Action<AdjustEventFailure> value) { eventFailureDelegate = value; }
        public void setSessionSuccessDelegate(Action<AdjustSessionSuccess> value) { sessionSuccessDelegate = value; }
        public void setSessionFailureDelegate(Action<AdjustSessionFailure> value) { sessionFailureDelegate = value; }
        public void setDeferredDeeplinkDelegate(Action<string> value) { deferredDeeplinkDelegate = value; }
        public void setAttributionChangedDelegate(Action<AdjustAttribution> value) { attributionChangedDelegate = value; }
        public void setLogDelegate(Action<string> value) { logDelegate = value; }
    }

    public class AdjustEvent
    {
        public readonly string eventToken;

        public AdjustEvent(string eventToken)
        {
            this.eventToken = eventToken;
        }
    }

    public enum AdjustEnvironment
    {
        Sandbox,
        Production
    }

    public enum AdjustLogLevel
    {
        /// <summary>
        /// Verbose is the only level here; the Adjust SDK's AdjustLogLevel has more.
        /// </summary>
        Verbose
    }

    public class AdjustAttribution { }
    public class AdjustEventSuccess { }
    public class AdjustEventFailure { }
    public class AdjustSessionSuccess { }
    public class AdjustSessionFailure { }
}
