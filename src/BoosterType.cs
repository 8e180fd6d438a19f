/// <summary>
/// NONE is 3, not 0, so a default-initialised value is ROCKET, not NONE.
/// </summary>
public enum BoosterType
{
	ROCKET,
	CROSS,
	RAINBOW,
	NONE,
	// The single block booster, named by other pieces
	CLEAR_SINGLE_BLOCK = ROCKET,
	HAMMER = ROCKET
}
