/// <summary>
/// Four ad placements; None is 0, so it is the default value.
/// </summary>
public enum AdPlacement
{
	None,
	Lives,
	Moves,
	Pregame
}
