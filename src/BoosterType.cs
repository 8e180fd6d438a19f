/// <summary>
/// ROCKET is 0, so default(BoosterType) is ROCKET rather than NONE, which is 3.
/// </summary>
public enum BoosterType
{
	ROCKET,
	CROSS,
	RAINBOW,
	NONE
}
