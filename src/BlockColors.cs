/// <summary>
/// NONE is -1 and BLUE to YELLOW are 0–5, so COUNT_NORMAL equals 6.
/// </summary>
public enum BlockColors
{
	NONE = -1,
	BLUE,
	RED,
	GREEN,
	ORANGE,
	PURPLE,
	YELLOW,
	COUNT_NORMAL
}
