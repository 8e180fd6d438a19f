/// <summary>
/// Contract for an attribution provider: an advertiser ID, an Init call and typed event firing.
/// </summary>
public interface IAttributionProvider
{
	string AdvertiserId { get; }

	void Init();

	void FireEvent(AttributionEventType eventType);
}
