/// <summary>
/// Rarity tiers from Common to Legendary, plus Story last at 5.
/// </summary>
public enum RarityType
{
    Common,
    Uncommon,
    Rare,
    Epic,
    Legendary,
	Story
}
