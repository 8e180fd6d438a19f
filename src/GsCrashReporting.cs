/*
 * Routes unhandled exceptions and Unity assert or exception log messages to the "crash" logger as
 * error entries. Init subscribes two handlers, one to the app domain's unhandled-exception event
 * and one to Unity's log callback, and both pass through handleException, which builds the text in
 * exceptionLog. Instance lazily creates one shared object, though the public constructor also
 * allows others.
 */
using System;
using gs.log;
using gs;
using System.Text.RegularExpressions;

public class GsCrashReporting
{
    private static readonly Logger _crashLogger = LoggerFactory.GetLogger("crash");
    private static GsCrashReporting _instance;
    public static GsCrashReporting Instance
    {
        get
        {
            if(_instance == null)
            {
                _instance = new GsCrashReporting();
            }
            return _instance;
        }
    } 
    
    public GsCrashReporting()
    {

    }

    public void Init()
    {
        // Init has no guard, so calling it twice subscribes each handler twice and every crash is
        // logged twice.
        AppDomain.CurrentDomain.UnhandledException += onHandleUnresolvedException;   
        UnityEngine.Application.logMessageReceived += handleLogCallback;
    }

    private void onHandleUnresolvedException(object sender, UnhandledExceptionEventArgs args) 
    {
        // Non-Exception payloads are dropped. The exception's Message is logged as the message.
        if (args != null && args.ExceptionObject != null && args.ExceptionObject is Exception)
        {
            Exception exception = (Exception) args.ExceptionObject;
            handleException(exception.Message, exception.StackTrace);
        }
    }

    private void handleLogCallback(string logString, string stackTrace, UnityEngine.LogType type)
    {
        // Only Assert and Exception entries pass; Error, Warning and Log messages are ignored.
        if (type == UnityEngine.LogType.Assert || type == UnityEngine.LogType.Exception)
        {
            handleException(logString, stackTrace);
        }
    }

    private void handleException(string logString, string stackTrace)
    {
        if (_crashLogger != null)
        {
            _crashLogger.Error(exceptionLog(logString, stackTrace));
        }
    }

    private string exceptionLog(string logString, string stackTrace)
    {
        if(logString != null)
        {            
            // Removes anything between angle brackets, such as rich-text tags: "<b>Boom</b>"
            // becomes "Boom", and a generic name like "List<int>" becomes "List".
            logString = Regex.Replace((logString), "<[^>]*>", string.Empty);
        }
        else
        {
            logString = "<Missing Exception message>";
        }

        if( stackTrace == null)
        {
            stackTrace = "<Missing Stack Trace>";
        }
        // For a null message and the trace "at X", this gives "Unhandled exception: <Missing
        // Exception message> trace: at X"; the placeholders keep their brackets because stripping
        // ran before they were set.
        return String.Format("Unhandled exception: {0} trace: {1}", logString, stackTrace);
    }
}
