using System;
using UnityEngine;

/// <summary>
/// The sections typed by classes declared in the game's own service and action files.
/// </summary>
public partial class GameConfig
{
	public GachaConfig Gacha = new GachaConfig();
	public AnimalFinishReactionConfig AnimalFinishReactionConfig = new AnimalFinishReactionConfig();

	[Serializable]
	public class FtueCard
	{
		public SerializedRedeemableItem Item;
		public RarityType Rarity;
	}

	[Serializable]
	public class GachaConfig
	{
		public int MaxCardTutorialStep;
		public FtueCard[] FtueChestCards = new FtueCard[0];
		public ChestConfig[] Chests = new ChestConfig[0];
		public HatData[] Hats = new HatData[0];
		public UniqueRarityConfig[] GachaAnimals = new UniqueRarityConfig[0];
		public UniqueRarityConfig[] Powerups = new UniqueRarityConfig[0];
		public CountableRarityConfig[] AnimalCardAmounts = new CountableRarityConfig[0];
		public CountableRarityConfig[] CoinAmounts = new CountableRarityConfig[0];
		public CountableRarityConfig[] UnlimitedLivesAmounts = new CountableRarityConfig[0];
		public RandomChestConfig RandomChest = new RandomChestConfig();
		public NodeChestConfig NodeChest = new NodeChestConfig();
		public TimedChestConfig TimedChest = new TimedChestConfig();
		public Color CommonColor;
		public Color UncommonColor;
		public Color RareColor;
		public Color EpicColor;
		public Color StoryColor;
	}
}
