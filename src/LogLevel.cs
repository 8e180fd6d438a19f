/*
 * Log levels ordered from Trace at 0 to Error at 4, with None last at 5.
 */
using UnityEngine;


public enum LogLevel
{
    Trace,
    Debug,
    Info,
    Warning,
    Error,
    None
}
