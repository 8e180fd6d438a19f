/// <summary>
/// Seven clan regions numbered 0 to 6; International is the default value.
/// </summary>
public enum ClanRegion
{
	International,
	NorthAmerica,
	SouthAmerica,
	Europe,
	Africa,
	Asia,
	Oceania
}
