// Stand-in for the Kochava attribution SDK (Kochava component): counts the events it is sent, sends nothing.
using UnityEngine;

public class Kochava : MonoBehaviour
{
    public delegate void AttributionCallback(string data);

    /// <summary>The events fired, none of them sent.</summary>
    public static int eventQueueLength { get; private set; }

    public static string GetKochavaDeviceId() { return string.Empty; }

    /// <summary>No attribution arrives here: the callback is never called.</summary>
    public static void SetAttributionCallback(AttributionCallback callback) { }

    public static void FireEvent(string eventName, string eventData)
    {
        eventQueueLength++;
    }
}
