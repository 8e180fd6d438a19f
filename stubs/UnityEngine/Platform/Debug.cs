// Stand-in for the Unity engine (UnityEngine.Debug): prints to the console and raises Application.logMessageReceived; not a debug build.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static bool isDebugBuild { get { return false; } }

        public static void Log(object message) { Write(message, LogType.Log); }
        public static void LogWarning(object message) { Write(message, LogType.Warning); }
        public static void LogError(object message) { Write(message, LogType.Error); }

        public static void LogException(Exception exception)
        {
            Console.Error.WriteLine(exception);
            Application.RaiseLog(exception.GetType().Name + ": " + exception.Message, LogType.Exception, exception.StackTrace ?? "");
        }

        private static void Write(object message, LogType type)
        {
            string text = message == null ? "Null" : message.ToString();
            if (type == LogType.Log)
                Console.WriteLine(text);
            else
                Console.Error.WriteLine(text);
            Application.RaiseLog(text, type);
        }
    }
}
