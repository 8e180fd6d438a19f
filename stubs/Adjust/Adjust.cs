// Stand-in for the Adjust attribution SDK (com.adjust.sdk): takes what it is sent and sends nothing.
using System;
using UnityEngine;

namespace com.adjust.sdk
{
    public class Adjust : MonoBehaviour
    {
        public static void start(AdjustConfig config) { }
        public static void trackEvent(AdjustEvent adjustEvent) { }
        public static void addSessionCallbackParameter(string key, string value) { }
    }

    public class AdjustConfig
    {
        public AdjustConfig(string appToken, AdjustEnvironment environment) { }

        public void setSendInBackground(bool value) { }
        public void setLaunchDeferredDeeplink(bool value) { }
        public void setLogLevel(AdjustLogLevel value) { }
        public void setEventSuccessDelegate(Action<AdjustEventSuccess> value) { }
        public void setEventFailureDelegate(Action<AdjustEventFailure> value) { }
        public void setSessionSuccessDelegate(Action<AdjustSessionSuccess> value) { }
        public void setSessionFailureDelegate(Action<AdjustSessionFailure> value) { }
        public void setDeferredDeeplinkDelegate(Action<string> value) { }
        public void setAttributionChangedDelegate(Action<AdjustAttribution> value) { }
        public void setLogDelegate(Action<string> value) { }
    }

    public class AdjustEvent
    {
        public AdjustEvent(string eventToken) { }
    }

    public enum AdjustEnvironment
    {
        Sandbox,
        Production
    }

    public enum AdjustLogLevel
    {
        Verbose
    }

    public class AdjustAttribution { }
    public class AdjustEventSuccess { }
    public class AdjustEventFailure { }
    public class AdjustSessionSuccess { }
    public class AdjustSessionFailure { }
}
