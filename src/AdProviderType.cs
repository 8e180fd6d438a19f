/// <summary>
/// Three ad provider choices; Off is 0 and the default value.
/// </summary>
public enum AdProviderType
{
	Off,
	AdColony,
	IronSource
}
