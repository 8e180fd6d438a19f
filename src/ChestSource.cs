/// <summary>
/// Six chest sources with lower-case names; unknown is 0 and the default.
/// </summary>
public enum ChestSource
{
	unknown,
	park,
	level,
	store,
	timed,
	developer
}
