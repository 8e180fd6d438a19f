/*
 * Writes event messages as warnings, only for types listed in DebuggingTypes or, for untyped
 * calls, when IsNoArgLogging is set.
 */
using System;

public static class LANVANIAEventDebug {
    /// <summary>
    /// The list is empty, so the typed overload logs nothing until types are added.
    /// </summary>
    static readonly Type[] DebuggingTypes = new Type[]
    {
    };

    static readonly bool IsNoArgLogging = false; // log everything without type lookup

    public static void EventLog(Type type, string eventString)
    {
        for (int i = 0; i < DebuggingTypes.Length; ++i) {
            if (DebuggingTypes[i] == type) {
                Log.Warning(typeof(LANVANIAEventDebug), string.Format("LANVANIAEventDebug:\"{0}\" {1}", type.FullName, eventString));
                break;
            }
        }
    }

    public static void EventLog(string eventString)
    {
        if (IsNoArgLogging)
        {
            Log.Warning(typeof(LANVANIAEventDebug), string.Format("LANVANIAEventDebug: NoArg {0}", eventString));
        }
    }
}
