/// <summary>
/// Game modes with fixed integer values: RELEASE 0, NORMAL 1, PILLOW 2.
/// </summary>
public enum GameMode
{
	RELEASE = 0,
	NORMAL = 1,
	PILLOW = 2
}
