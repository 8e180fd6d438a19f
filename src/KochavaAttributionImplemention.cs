/*
 * Sends attribution events through the Kochava SDK. EarlyInit must run first: it spawns the
 * Kochava prefab under the attribution service and sets the flag that Init, FireEvent, DeviceId
 * and PrintStatus all check. Before that, each of these only logs a warning.
 */
using UnityEngine;

public class KochavaAttributionImplemention : IAttributionImplemention
{
    private const string WARNING_PREFAB_INIT_FAIL = "Either AttributionService.EarlyInit() hasn't been called or the Kochava prefab failed to initialize.";

    private bool _kochavaPrefabInitialized;

    public string DeviceId
    {
        get
        {
            string deviceId = string.Empty;
            if (_kochavaPrefabInitialized)
            {
                deviceId = Kochava.GetKochavaDeviceId();
            }
            else
            {
                Log.Warning(this, WARNING_PREFAB_INIT_FAIL);
                // A fixed placeholder is returned, which PrintStatus then logs in place of an ID.
                deviceId = "<none>";
            }
            return deviceId;
        }
    }

    public void EarlyInit(AttributionStartUp attributionStartUp)
    {
        // Instantiate copies the serialized prefab from the start-up component, and the copy is
        // then parented under the attribution service's transform.
        Kochava kochava = GameObject.Instantiate(attributionStartUp.KochavaAnalyticsPrefab);
        kochava.transform.SetParent(ServiceManager.AttributionService.transform);
        // Set only after Instantiate and SetParent return, so a failure there leaves every other
        // member on its warning path.
        _kochavaPrefabInitialized = true;
    }

    public void Init()
    {
        if (_kochavaPrefabInitialized)
        {
            // The callback only logs the attribution data it receives.
            Kochava.AttributionCallback attConfig = KochavaAttributionCallback;
            Kochava.SetAttributionCallback(attConfig);
        }
        else
        {
            Log.Warning(this, WARNING_PREFAB_INIT_FAIL);
        }
    }

    private void KochavaAttributionCallback(string data)
    {
        Log.Info(this, "Attribution Data " + data);
    }

    public void FireEvent(string eventName, string eventData)
    {
        if (_kochavaPrefabInitialized)
        {
            Log.Info(this,
                string.Format("<color=#00ff00>{0}.FireKochavaEvent() -> Kochava.FireEvent(eventName: {1}, eventData: {2})</color>",
                    (this.GetType()).ToString(), eventName, eventData));
            
            Kochava.FireEvent(eventName, eventData);
        }
        else
        {
            Log.Warning(this, WARNING_PREFAB_INIT_FAIL);
        }
    }

    public void PrintStatus()
    {
        if (_kochavaPrefabInitialized)
        {
            Log.Info(this, string.Format("Kochava.eventQueueLength = {0}, DeviceId = {1}", Kochava.eventQueueLength, DeviceId));
        }
        else
        {
            Log.Warning(this, WARNING_PREFAB_INIT_FAIL);
        }
    }
}
