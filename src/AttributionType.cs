/// <summary>
/// Two attribution modes; Off is 0, so it is the default value.
/// </summary>
public enum AttributionType
{
	Off,
	Adjust
}
