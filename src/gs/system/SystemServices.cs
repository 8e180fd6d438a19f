/*
 * Gathers device, app and runtime services behind one interface. These include lifecycle and
 * per-update events, time and locale data, device identifiers, storage paths, randomness, delayed
 * execution, logging, screen size and string-keyed event notification. OnForeground, OnBackground
 * and OnUpdate are parameterless Actions, while OnDeeplink passes a string.
 */
using gs.profiler;
using System;
using System.Collections.Generic;

namespace gs.system
{

    public interface SystemServices 
    {

        event Action OnForeground;
        event Action OnBackground;
        event Action OnUpdate;
        long EpochMilliseconds{ get; }

        string AppVersion { get; }
        string OSVersion { get; }
        string DeviceModel { get; }
        string DeviceIdentifier { get; }
        string IPAddress { get; }
        string MACAddress { get; }
        string Locale { get; }
        string GameLocale { get; }
        string Timezone { get; }
        /// <summary>
        /// Offset kept as a long in milliseconds, separate from the Timezone name string.
        /// </summary>
        long TimeZoneOffsetMs { get; }
        string Country { get; }
        string Store { get; }
        string VendorIdentifier { get; }
        string AdvertisingIdentifier { get; }
        Platform Platform { get; }
        Profiler Profiler { get; }
        string PersistentDataPath { get; }
        IList<string> AlternativePersistentDataPaths { get; }
        long GetFileInfoLength(string filename);
        bool isMobilePlatform();
        bool isEditor();

        string BundleId { get; }
        int randomInt(int start, int end);
        string randomString(int length);
        event Action<string> OnDeeplink;
        event Action OnChangeGameLocale;
        /// <summary>
        /// Schedules action after an int delay and hands an Action back to the caller.
        /// </summary>
        Action DelayedExecution(int delay, Action action);
        void LogInfo(string msg);
        void LogWarning(string msg);
        void LogError(string msg);
        void LogException(Exception exception);

        int ScreenWidth { get; }
        int ScreenHeight { get; }

        bool CanStoreFiles { get; }

        // Is this thread the main Unity thread?
        bool IsMainThread { get; }

        /// <summary>
        /// registerGSEventHandler and NotifyEvent both key on a string event id.
        /// </summary>
        void registerGSEventHandler (string eventId, EventHandler callback);

        void NotifyEvent(string eventId);
        bool AppInstalled(string scheme);
        void SetGameLocale(string locale);
        string JUDI { get; }
        DeviceInfo DeviceInfo { get; }
    }
}
