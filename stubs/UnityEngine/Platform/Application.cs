// Stand-in for the Unity engine (UnityEngine.Application and its enums): an Android player, not the editor, whose data folder is under the user's data folder.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public delegate void LogCallback(string condition, string stackTrace, LogType type);

    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }
    public enum StackTraceLogType { None, ScriptOnly, Full }
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, WebGLPlayer = 17 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        private static string _persistentDataPath;
        private static readonly Dictionary<LogType, StackTraceLogType> _stackTraceTypes = new Dictionary<LogType, StackTraceLogType>();

        public static event LogCallback logMessageReceived;

        // The build defines UNITY_ANDROID.
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static bool isEditor { get { return false; } }
        public static bool isMobilePlatform { get { return true; } }
        public static string version { get { return "1.0.0"; } }
        public static int targetFrameRate { get; set; } = -1;

        // The game's services run in the same process, so they are always reachable.
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }

        // The game's folder in the user's data folder; a test may point it elsewhere.
        public static string persistentDataPath
        {
            get
            {
                if (_persistentDataPath == null)
                {
                    string data = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                    if (string.IsNullOrEmpty(data))
                        data = Path.Combine(Environment.GetEnvironmentVariable("HOME") ?? ".", ".local", "share");
                    _persistentDataPath = Path.Combine(data, "Match3Game");
                    Directory.CreateDirectory(_persistentDataPath);
                }
                return _persistentDataPath;
            }
            set
            {
                Directory.CreateDirectory(value);
                _persistentDataPath = value;
            }
        }

        // Nothing ships in StreamingAssets: files asked for there are not found.
        public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }

        public static void OpenURL(string url) { Console.WriteLine("Application.OpenURL: " + url); }
        public static void Quit() { Console.WriteLine("Application.Quit"); }

        public static void SetStackTraceLogType(LogType logType, StackTraceLogType stackTraceType) { _stackTraceTypes[logType] = stackTraceType; }

        internal static void RaiseLog(string condition, LogType type, string stackTrace = null)
        {
            var handler = logMessageReceived;
            if (handler == null)
                return;
            if (stackTrace == null)
                stackTrace = _stackTraceTypes.TryGetValue(type, out var traceType) && traceType == StackTraceLogType.None ? "" : Environment.StackTrace;
            handler(condition, stackTrace, type);
        }
    }
}
