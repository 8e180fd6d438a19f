/// <summary>
/// Three ad sources numbered 0 to 2; OOL is the default value.
/// </summary>
public enum AdSource
{
	OOL,
	OOM,
	PREGAME
}
