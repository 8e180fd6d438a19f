/// <summary>
/// Eight chest kinds numbered 0 to 7; None is the default value.
/// </summary>
public enum ChestType
{
	None,
	ChestLowTier,
	ChestMediumTier,
	ChestHighTier,
	ChestAdReward,
	ChestStoryReward,
	ChestFTUE,
	ChestStar
}
