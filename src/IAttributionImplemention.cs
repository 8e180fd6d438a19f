/// <summary>
/// An install attribution tracker: started early with the start-up object, then sent named events.
/// </summary>
public interface IAttributionImplemention
{
	string DeviceId { get; }

	void EarlyInit(AttributionStartUp attributionStartUp);

	void Init();

	void FireEvent(string eventName, string eventData);

	void PrintStatus();
}
