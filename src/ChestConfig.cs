/*
 * Describes one chest as read from JSON through LitJson: its type, card count, loot table and
 * animal card rank weights. Two static helpers map a chest type or a numeric tier to a prefab file
 * name, falling back to the low prefab.
 */
using System;
using LitJson;

[Serializable]
public class ChestConfig
{
#region Public Methods

	public ChestConfig()
	{
	}

		/// <summary>
		/// Low, FTUE and ad-reward chests share the low prefab; any type not listed keeps the
		/// initial low name.
		/// </summary>
		public static string GetPrefabForType(ChestType type)
    {
        var prefabName = "PfChestLow.prefab";
        switch (type)
        {
            case ChestType.ChestLowTier:
            case ChestType.ChestFTUE:
            case ChestType.ChestAdReward:
            {
                prefabName = "PfChestLow.prefab";
            }
            break;
            case ChestType.ChestMediumTier:
            {
                prefabName = "PfChestMedium.prefab";
            }
            break;
            case ChestType.ChestHighTier:
            {
                prefabName = "PfChestHigh.prefab";
            }
            break;
            case ChestType.ChestStoryReward:
            {
                prefabName = "PfChestStory.prefab";
            }
            break;
            case ChestType.ChestStar:
            {
                prefabName = "PfChestStar.prefab";
            }
            break;
        }
        return prefabName;
    }

    /// <summary>
    /// Tiers 1 to 3 map to low, medium and high; any other value, such as 0 or 4, yields the low
    /// prefab.
    /// </summary>
    public static string GetPrefabByTier(int tier)
    {	
        var prefabName = "PfChestLow.prefab";
        if (tier == 1)
        {
            prefabName = "PfChestLow.prefab";
        }
        else if (tier == 2)
        {
            prefabName = "PfChestMedium.prefab";
        }
        else if (tier == 3)
        {
            prefabName = "PfChestHigh.prefab";
        }

        return prefabName;
    }

#endregion

#region Public Members

	[JsonInclude]
	public ChestType ChestType;

	[JsonInclude]
	public int NumCards;

	[JsonInclude]
	public LootCategory[] Table;

	[JsonInclude]
	public AnimalCardWeight[] AnimalCardWeights;

#endregion
}
