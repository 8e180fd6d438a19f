// Stand-in for the Kochava attribution SDK (Kochava component): keeps the events it is sent, sends nothing.
using System.Collections.Generic;
using UnityEngine;

public class Kochava : MonoBehaviour
{
    public delegate void AttributionCallback(string data);

    static AttributionCallback _attributionCallback;

    /// <summary>The events fired, as (name, data), none of them sent.</summary>
    public static readonly List<KeyValuePair<string, string>> firedEvents = new List<KeyValuePair<string, string>>();

    public static int eventQueueLength { get { return firedEvents.Count; } }

    public static string GetKochavaDeviceId() { return string.Empty; }

    public static void SetAttributionCallback(AttributionCallback callback)
    {
        _attributionCallback = callback;
    }

    public static void FireEvent(string eventName, string eventData)
    {
        firedEvents.Add(new KeyValuePair<string, string>(eventName, eventData));
    }
}
