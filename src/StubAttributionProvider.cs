/*
 * Attribution provider with no backend: AdvertiserId returns an empty string, and Init and
 * FireEvent only write log lines.
 */
using UnityEngine;


public class StubAttributionProvider : MonoBehaviour, IAttributionProvider
{

    public string AdvertiserId
    {
        get 
        {
            Log.Debug(this, "Requested AdvertiserId from attribution stub.");
            return string.Empty; 
        }
    }

    public void Init()
    {
        Log.Info(this, "Stub attribution initialized.");
    }

    public void FireEvent(AttributionEventType eventType)
    {
        Log.Debug(this, "Attribution event fired: " + eventType.ToString());
    }
}
