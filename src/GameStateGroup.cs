/// <summary>
/// Coarse groupings of game states; NONE is the default value 0.
/// </summary>
public enum GameStateGroup
{
	NONE,
	WORLD,
	BOARD,
	FTUE,
	WARNING
}
