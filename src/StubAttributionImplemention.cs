/// <summary>
/// Used where attribution is disabled; events are only logged and dropped.
/// </summary>
public class StubAttributionImplemention : IAttributionImplemention
{
    public string DeviceId
    {
        get { return string.Empty; }
    }

    public void EarlyInit(AttributionStartUp attributionStartUp) {}

    public void Init() {}

    public void FireEvent(string eventName, string eventData)
    {
        Log.Warning(this, "Attribution is not supported on this platform.");
    }

    public void PrintStatus()
    {
        Log.Warning(this, "Attribution is not supported on this platform.");
    }
}
