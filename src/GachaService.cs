/*
 * Chooses chest contents for the player by weighted loot category, rarity and item pool. refresh
 * copies the gacha config into cached lists and lookups, in Awake and again on every config-change
 * event, and every draw reads those caches. OpenNextChest and SimulateChestOpening call
 * chooseCardsForChest, which rolls a LootCategory with getRandomLoot and turns it into a Card with
 * getRandomCard. A hat the player already owns is converted into an animal card through
 * getRandomAnimalCard, whose weights come from each unlocked animal's theoretical rank.
 * PlayerState is both read (unlocks, ranks, levels) and written (bonuses, counters, chest
 * openings).
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GachaService : MonoBehaviour
{
	#region Fields

	RandomChestConfig _randomChest;
	Dictionary<ChestType, ChestConfig> _chests = new Dictionary<ChestType, ChestConfig>();
	/// <summary>
	/// Per chest type, the AnimalCardWeight for each animal rank, so getAnimalWeights can look a
	/// rank up directly.
	/// </summary>
	Dictionary<ChestType, Dictionary<int, AnimalCardWeight>> _animalRankLookups = new Dictionary<ChestType, Dictionary<int, AnimalCardWeight>>();
	List<HatData> _hats = new List<HatData>();
	List<UniqueRarityConfig> _gachaAnimals = new List<UniqueRarityConfig>();
	List<UniqueRarityConfig> _powerups = new List<UniqueRarityConfig>();
	List<CountableRarityConfig> _animalCardAmounts = new List<CountableRarityConfig>();
	List<CountableRarityConfig> _coinAmounts = new List<CountableRarityConfig>();
	List<CountableRarityConfig> _unlimitedLivesAmounts = new List<CountableRarityConfig>();

	#endregion

	#region Properties

	public bool HasChest
	{
		// True when the player holds at least one chest whose type has a loaded config; held chest
		// types without config are ignored.
		get { return _chests.Keys.Any(PlayerState.HasCardChest); }
	}

	#endregion

	#region Public Functions

	/// <summary>
	/// The FTUE chest wins whenever the player holds it or holds no chest at all, and its fixed
	/// card list from config is awarded on the spot. Otherwise the first config in _chests that the
	/// player holds is rolled and awarded. When nothing can be opened, ChestType.None is returned
	/// with null cards and OpenCardChest is skipped.
	/// </summary>
	public ChestOpenResult OpenNextChest()
	{
		var type = ChestType.None;
		Card[] opened = null;

		// Open a chest
		//  Always open FTUE before opening anything else.
		if (PlayerState.HasCardChest(ChestType.ChestFTUE) || PlayerState.GetChestCount() == 0)
		{
			type = ChestType.ChestFTUE;
			opened = GameConfig.instance.Gacha.FtueChestCards.Select(s => new Card(RedeemableItem.Create(s.Item), s.Rarity)).ToArray();

			// Award the FTUE chest contents immediately
			if (opened != null)
			{
				for(var i=0; i<opened.Length; ++i)
				{
					if (opened[i] != null && opened[i].Item != null)
					{
						PlayerState.AddGameBonus(opened[i].Item, ChestType.ChestFTUE.ToString(), false);
					}
				}
			}

			// Award the level 2 chest
			if (PlayerState.GetChestCount() == 0)
			{
				const ChestType chestToAward = ChestType.ChestLowTier;

				PlayerState.OpenCardChest(chestToAward);
			}
		}
		else
		{
			// Open the table with the highest priority
			var table = _chests.Values.FirstOrDefault(c => PlayerState.HasCardChest(c.ChestType));

			// A null table means the player holds no configured chest, so type stays None.
			if (table != null)
			{
				type = table.ChestType;
				opened = chooseCardsForChest(table, true);
			}
			else
			{
				Log.Warning(this, "You are attempting to open a chest that the user doesn't have.");
			}
		}

		if (type != ChestType.None)
		{
			PlayerState.OpenCardChest(type);
		}

		return new ChestOpenResult(type, opened);
	}

	/// <summary>
	/// Draws cards for a configured chest type without opening one of the player's chests. Cards
	/// are awarded only when shouldAwardItems is true, and an unconfigured type returns null.
	/// </summary>
	public Card[] SimulateChestOpening(ChestType type, bool shouldAwardItems)
	{
		Card[] cards = null;

		if (_chests.ContainsKey(type))
		{
			var config = _chests[type];
			cards = chooseCardsForChest(config, shouldAwardItems);
		}

		return cards;
	}

	//-------------------------------------
	// MonoBehaviour
	//-------------------------------------
    void Awake()
    {
		// Fills the caches before registering for config changes, so draws made right after Awake
		// read the current config.
		refresh();

		ServiceManager.M3AClient.ConfigChangedEvent.Register(onConfigChanged);
    }

    #endregion

	#region Private Functions

	/// <summary>
	/// Replaces each cached list with a fresh copy from config and rebuilds both chest
	/// dictionaries. Clearing them first drops chest types that were removed from the config.
	/// </summary>
	void refresh()
	{
		_hats = GameConfig.instance.Gacha.Hats.ToList();
		_gachaAnimals = GameConfig.instance.Gacha.GachaAnimals.ToList();
		_powerups = GameConfig.instance.Gacha.Powerups.ToList();
		_animalCardAmounts = GameConfig.instance.Gacha.AnimalCardAmounts.ToList();
		_coinAmounts = GameConfig.instance.Gacha.CoinAmounts.ToList();
		_unlimitedLivesAmounts = GameConfig.instance.Gacha.UnlimitedLivesAmounts.ToList();


		_randomChest = GameConfig.instance.Gacha.RandomChest;

		_chests.Clear();
		_animalRankLookups.Clear();
		foreach (var chest in GameConfig.instance.Gacha.Chests)
		{
			_chests[chest.ChestType] = chest;

			var lookup = new Dictionary<int, AnimalCardWeight>();
			foreach (var animalCardWeight in chest.AnimalCardWeights)
			{
				// If a chest lists the same rank twice, the later entry wins.
				lookup[animalCardWeight.Rank] = animalCardWeight;
			}
			_animalRankLookups[chest.ChestType] = lookup;
		}
	}
	//-------------------------------------
	// Event Handlers
	//-------------------------------------
	private void onConfigChanged()
	{
		refresh();
	}
	//-------------------------------------
	// Gacha
	//-------------------------------------
	/// <summary>
	/// Chooses the cards for chest.
	/// </summary>
	/// <returns>The cards for chest.</returns>
	/// <param name="chestTable">Chest table.</param>
	/// <param name="awardOnChoose">Whether the chosen cards are awarded to the player.</param>
	Card[] chooseCardsForChest(ChestConfig chestTable, bool awardOnChoose)
	{
		// Each slot is rerolled up to 10000 times while the drawn category yields no card, for
		// example when every gacha animal of that rarity is already unlocked. After that the slot
		// stays null, is still stored, and only a warning is logged.
		var cards = chestTable.NumCards;
		var choseCards = new Card[cards];

		for(var i = 0; i < cards; i += 1)
		{
			var card = (Card)null;
			var count = 0;

			do
			{
				var loot = getRandomLoot(chestTable.Table);
				if (loot != null)
				{
					card = getRandomCard(loot.Type, loot.Rarity, chestTable.ChestType);
				}
				count += 1;
			}
			while (card == null && count < 10000);

			choseCards[i] = card;

			// Awarding happens card by card as each is chosen. For a converted hat, card.Item is
			// the animal card, so the animal card is what gets awarded.
			if (awardOnChoose && card != null && card.Item != null)
			{
				PlayerState.AddGameBonus(card.Item, chestTable.ChestType.ToString(), false);
			}

			if (count > 1)
			{
				Log.Warning(this, string.Format("Gacha re-rolled {0} times.", count));
			}

			if (card != null)
			{
				Log.Debug(this, string.Format("Chest[{0}]: {1}", i, card.ToString()));
			}
			else
			{
				Log.Warning(this, string.Format("No card found for chest {0}", chestTable.ChestType));
			}
		}

		return choseCards;
	}

	LootCategory getRandomLoot(LootCategory[] probabilities)
	{
		LootCategory loot = null;
		// A null or empty table returns null. Otherwise the weights are the Probability fields in
		// table order, and the chosen index points back to the same entry.
		if (probabilities != null && probabilities.Length > 0)
		{
			// Get a value to choose by.
			var v = probabilities.Select(e => e.Probability).ToArray();
			var i = Util.ChooseFromWeight(v);
			loot = probabilities[i];
		}

		return loot;
	}

	/// <summary>
	/// Returns a category only when all of these hold: a random-chest config with both odds arrays
	/// is loaded, the player has reached LevelReq, and cards are enabled. Happy hour must also be
	/// inactive, or the player must not have quit the last level. Every other case returns null.
	/// </summary>
	public RandomChestCategory GetRandomChest()
	{
		RandomChestCategory chestCat = null;

		// Get a value to choose by.
		var completedLevel = _randomChest != null && PlayerState.MaxLevelCompleted >= _randomChest.LevelReq;

		var cardsEnabled = GameConfig.instance.Mode.CardsEnabled;

		var completedInThisLevel = false;

		var isHappyHourEventActive = false;

		if(BoardUtil.InGameModel != null  && BoardUtil.InGameModel.MyLevelDefinition != null)
		{
			// True when the loaded board is a level the player has already completed; stays false
			// when no board or level definition is available.
			completedInThisLevel = PlayerState.MaxLevelCompleted >= BoardUtil.InGameModel.MyLevelDefinition.LevelNumber;
		}

		var happyHourEvent = ServiceManager.SocialEventsManager.GetActiveEvent<HappyHourEvent>();
		if(happyHourEvent!=null)
		{
			isHappyHourEventActive = true;
		}


		if (_randomChest!=null  && _randomChest.UncompletedLevelOdds != null && _randomChest.CompletedLevelOdds != null)
		{
			if (completedLevel)
			{
				if(cardsEnabled)
				{
					if(!isHappyHourEventActive || (isHappyHourEventActive && !PlayerState.HasQuitLastLevel))
					{
						var chestCategories = _randomChest.UncompletedLevelOdds;

						// Use the completed odds when the level was already cleared or happy hour is active
						if (completedInThisLevel || isHappyHourEventActive)
						{
							// Example: on an uncleared level with no happy hour,
							// UncompletedLevelOdds are used. A level cleared before, or an active
							// happy hour, switches to CompletedLevelOdds.
							chestCategories = _randomChest.CompletedLevelOdds;
						}

						if (chestCategories != null && chestCategories.Length > 0)
						{
							var v = chestCategories.Select(e => e.Probability).ToArray();
							var i = Util.ChooseFromWeight(v);
							chestCat = chestCategories[i];
						}
					}
				}
			}
		}

		return chestCat;
	}

	//-------------------------------------
	// Hats
	//-------------------------------------
	/// <summary>
	/// Gets the hat.
	/// </summary>
	/// <returns>The hat.</returns>
	/// <param name="id">Identifier.</param>
	public HatData GetHat(string id)
	{
		var hat = (HatData)null;

		foreach(HatData h in _hats)
		{
			if(h.Name == id)
			{
				hat = h;
				break;
			}
		}
		return hat;
	}

	/// <summary>
	/// Gets the color for rarity.
	/// </summary>
	/// <returns>The color for rarity.</returns>
	/// <param name="rarity">Rarity.</param>
	public Color GetColorForRarity(RarityType rarity)
	{
		var color = Color.white;

		switch(rarity)
		{
		case RarityType.Common:
			color = GameConfig.instance.Gacha.CommonColor;
			break;

		case RarityType.Uncommon:
			color = GameConfig.instance.Gacha.UncommonColor;
			break;

		case RarityType.Rare:
			color = GameConfig.instance.Gacha.RareColor;
			break;

		case RarityType.Epic:
			color = GameConfig.instance.Gacha.EpicColor;
			break;

		case RarityType.Story:
			color = GameConfig.instance.Gacha.StoryColor;
			break;
		}

		return color;
	}

	/// <summary>
	/// Gets the hats.
	/// </summary>
	/// <returns>The hats.</returns>
	public List<HatData> GetHats()
	{
		return _hats;
	}
	#endregion

	#region Card creation

	// Chest type is passed through for duplicate hats, which are turned into animal cards
	// so that remainder books can be earned from the chest that the hat was looted from.
	/// <summary>
	/// Gets the random card.
	/// </summary>
	/// <returns>The random card.</returns>
	/// <param name="type">Type.</param>
	/// <param name="rarity">Rarity.</param>
	Card getRandomCard(CardType type, RarityType rarity, ChestType chestType)
	{
		RedeemableItem item = null;
		switch(type)
		{
			case CardType.AnimalCard: //AnimalCard is meant for remainder books, used primarily for duplicate hats turned into animal cards.
				item = getRandomAnimalCard(rarity, chestType);
				break;

			case CardType.Coin:
				if(_coinAmounts!=null)
				{
					var eligibleCoins = _coinAmounts.Where(r => r.Rarity == rarity);
					var randomCoins = chooseRandom(eligibleCoins);
					if (randomCoins != null)
					{
						item = new HardCurrencyItem(randomCoins.Amount);
					}
				}
				break;

			case CardType.Hat:
				if(_hats!=null)
				{
					var eligibleHats = _hats.Where(r => r.Rarity == rarity && r.Enabled && r.Name != "developerHat");
					var randomHat = chooseRandom(eligibleHats);
					if (randomHat != null)
					{
						item = new HatItem(randomHat.Id, 1);

						// Count hats earned by rarity type
						PlayerState.IncrementInt("hats_lifetime." + rarity.ToString() + ".total", 1);
						PlayerState.IncrementInt("hats_lifetime." + rarity.ToString() + ".unique_lotal", 1);
					}
				}
				break;

			case CardType.GachaAnimal:
				if(_gachaAnimals!=null)
				{
					var eligibleAnimals = _gachaAnimals.Where(r => r.Rarity == rarity && !PlayerState.IsAnimalUnlocked(r.Id));
					var randomAnimal = chooseRandom(eligibleAnimals);
					if (randomAnimal != null)
					{
						item = new AnimalItem(randomAnimal.Id, 1);
					}
				}
				break;

			case CardType.Powerup:
				if(_powerups!=null)
				{
					var unlocked = getUnlockedBoosters();
					var eligiblePowerups = _powerups.Where(r => unlocked.Contains(r.Id.ToLowerInvariant()) && r.Rarity == rarity);
					var randomPowerup = chooseRandom(eligiblePowerups);
					if (randomPowerup != null)
					{
						item = RedeemableItem.Create(randomPowerup.Id, 1);
					}
				}
				break;

			case CardType.UnlimitedLives:
				if (_unlimitedLivesAmounts != null)
				{
					var eligibleUnlimitedLives = _unlimitedLivesAmounts.Where(r => r.Rarity == rarity);
					var randomUnlimitedLives = chooseRandom(eligibleUnlimitedLives);
					if (randomUnlimitedLives != null)
					{
						item = new UnlimitedLivesItem(randomUnlimitedLives.Amount);
					}
				}
				break;

			default:
			{
				Log.Error(this, "Unknown card type: " + type);
				break;
			}
		}



		Card card = null;
		// A hat the player already owns is replaced by a recursive AnimalCard draw, and an
		// Uncommon hat from ChestHighTier draws at Rare. The new card keeps the hat and its rarity
		// in OriginalItem and OriginalRarity. If no animal card can be made, the result is null
		// even though a hat item existed.
		if (type == CardType.Hat && item != null && PlayerState.IsHatUnlocked(item.Type, null))
		{
			var researchedRarity = rarity;
			if (rarity == RarityType.Uncommon && chestType == ChestType.ChestHighTier)
			{
				researchedRarity = RarityType.Rare;
			}

			card = getRandomCard(CardType.AnimalCard, researchedRarity, chestType);

			if (card != null)
			{
				card.OriginalItem = item;
				card.OriginalRarity = rarity;
			}

			// Increment existing hat counter
		    PlayerState.IncrementInt("earned_hat_count", 1);
			PlayerState.IncrementInt("hats_lifetime." + rarity.ToString() + ".total", 1);
		}
		else
		{
			if (item != null)
			{
				card = new Card(item, rarity);
			}
		}

		return card;
	}

	/// <summary>
	/// Returns null when the chest type has no rank lookup, when the weighted pick falls outside
	/// the unlocked-animal list, or when no card amount matches the rarity.
	/// </summary>
	RedeemableItem getRandomAnimalCard(RarityType rarity, ChestType chestType)
	{
		RedeemableItem card = null;

		// Animal card weighting
		if (_animalRankLookups.ContainsKey(chestType))
		{
			// Look up chest odds based on rank of animal.
			var rankWeights = _animalRankLookups[chestType];


			var animals = getUnlockedAnimals();
			var animalWeights = getAnimalWeights(animals, rankWeights);

			var selection = Util.ChooseFromWeight(animalWeights);
			if (selection >= 0 && selection < animals.Count)
			{
				var selectedAnimal = animals[selection];
				// Then the amount of cards.
				var eligibleCards = _animalCardAmounts.Where(r => r.Rarity == rarity);
				var randomCards = chooseRandom(eligibleCards);
				if (randomCards != null)
				{
					card = new AnimalCardItem("animalCards_" + selectedAnimal, randomCards.Amount);
				}
			}
		}

		return card;
	}

	/// <summary>
	/// Each animal gets its rank's configured weight divided by the number of animals at that rank,
	/// so a rank's share does not grow with how many animals it holds. Example: ranks 2, 2 and 3
	/// with weights 6 and 3 give 3, 3 and 3. Ranks missing from the lookup or weighted 0 get 0, and
	/// if every animal ends at 0, all weights become 1.
	/// </summary>
	private static float[] getAnimalWeights(IEnumerable<string> animals, Dictionary<int, AnimalCardWeight> rankWeights)
	{
		var weights = new List<float>();
		var ranks = new List<int>();
		var weightsPerRank = new Dictionary<int, int>();
		var atLeastOneWeightGreaterThanZero = false;
		foreach(var animal in animals)
		{
		    var theoretical = getTheoreticalRank(animal);
			if (!weightsPerRank.ContainsKey(theoretical))
			{
				weightsPerRank[theoretical] = 1;
			}
			else
			{
				weightsPerRank[theoretical] += 1;
			}
			ranks.Add(theoretical);
		}

		foreach (var rank in ranks)
		{
			var weight = (float)0;
			if (rankWeights != null && rankWeights.ContainsKey(rank) && rankWeights[rank].Weight > 0)
			{
				weight = rankWeights[rank].Weight / weightsPerRank[rank];
				atLeastOneWeightGreaterThanZero = true;
			}
			weights.Add(weight);

		}

		if (!atLeastOneWeightGreaterThanZero)
		{
			for(var i=0; i<weights.Count; i++)
			{
				weights[i] = 1;
			}
		}

        return weights.ToArray();
	}

    /// <summary>
    /// Returns the rank the animal would reach if its stored cards were spent on rank-ups. Each
    /// step subtracts the threshold for the current rank and climbs one rank, stopping at max rank,
    /// at the end of the thresholds, or when cards run short. Example: thresholds 10, 20, 40, rank
    /// 1, 35 cards, max rank 4 give 35→25 at rank 2, then 25→5 at rank 3, and 40 &gt; 5 stops at 3.
    /// </summary>
    private static int getTheoreticalRank(string animalName)
    {
        var animalLevels = GameConfig.instance.AnimalLevel.LevelThresholds;
        var currentRank = PlayerState.GetAnimalRank(animalName);
        var currentCount = PlayerState.GetAnimalCardCount(animalName);
        var maxRank = AnimalConfig.instance.GetAnimalMaxRank(animalName);
        if (currentRank <= 0)
        {
            currentRank = 1; // Just in case. It shouldn't be 0, but the data may not be clean.
            Log.Warning(typeof(GachaService), "Animal " + animalName + " was rank 0, this is a bug.");
        }
        if (animalLevels != null && animalLevels.Length > 0) // This could only be null or empty if config is bad.
        {
            while (currentRank < maxRank && currentRank - 1 < animalLevels.Length && animalLevels[currentRank - 1] <= currentCount)
            {
				currentCount -= animalLevels[currentRank - 1];
				currentRank += 1;
            }
        }

        return currentRank;
    }

	/// <summary>
	/// Chooses the random.
	/// </summary>
	/// <returns>The random.</returns>
	/// <param name="elements">Elements.</param>
	static T chooseRandom<T>(IEnumerable<T> elements) where T : class
	{
		var element = (T)null;
		if (elements != null)
		{
			var count = elements.Count();
			if (count > 0)
			{
				// Unity's Random.Range does min inclusive, max exclusive.
				element = elements.ElementAt(UnityEngine.Random.Range(0, count));
			}
		}
		return element;
	}

	static List<string> getUnlockedAnimals()
	{
		var unlockedAnimals = new List<string>();

		// Indices into the returned list line up with the weights that getAnimalWeights builds
		// from it, which lets getRandomAnimalCard map a weighted index back to an animal.
		for (var i = 0; i < AnimalConfig.instance.AnimalList.Count; i += 1)
		{
			var animal = AnimalConfig.instance.AnimalList[i].Name;

			// Exclude tiger in the case of logged out users, as its meant as an unlock for
			// logged in users.
			if (!ServiceManager.SocialService.IsSocialConnected && animal == "animalTiger")
			{
				continue;
			}

			if (PlayerState.IsAnimalUnlocked(animal))
			{
				unlockedAnimals.Add(animal);
			}
		}

		return unlockedAnimals;
	}

	/// <summary>
	/// Returns lowercased booster type names unlocked at or below the highest completed level. The
	/// powerup filter lowercases its ids too, so differences in letter case do not block a match.
	/// </summary>
	static IEnumerable<string> getUnlockedBoosters()
	{
		var maxLevel = PlayerState.MaxLevelCompleted;
		return from b in GameConfig.instance.Boosters
				where maxLevel >= b.UnlockAtLevel
				select b.Type.ToString().ToLowerInvariant();
	}
	#endregion
}

[System.Serializable]
public class UniqueRarityConfig
{
	/// <summary>
	/// The JsonInclude attributes let LitJson fill these fields from config.
	/// </summary>
	[LitJson.JsonInclude] public string Id;
	[LitJson.JsonInclude] public RarityType Rarity;
}

[System.Serializable]
public class HatData : UniqueRarityConfig
{
	[LitJson.JsonInclude] public string PrefabName;
	[LitJson.JsonInclude] public string IconPath;
	[LitJson.JsonInclude] public bool Enabled;

	/// <summary>
	/// Gets the hat's name.
	/// </summary>
	/// <value>The name.</value>
	public string Name
	{
		// Alias for Id, used by GetHat and by the developerHat exclusion.
		get { return Id; }
	}
}

[System.Serializable]
public class LootCategory
{
	[LitJson.JsonInclude] public CardType Type;
	[LitJson.JsonInclude] public RarityType Rarity;
	/// <summary>
	/// Weight passed with the other entries of its table to Util.ChooseFromWeight.
	/// </summary>
	[LitJson.JsonInclude] public float Probability;
}

[System.Serializable]
public class TimedChestConfig
{
	[LitJson.JsonInclude] public int RechargeTimeSeconds = 60;
	[LitJson.JsonInclude] public int LevelReq = 4;
}

[System.Serializable]
public class RandomChestConfig
{
	[LitJson.JsonInclude] public RandomChestCategory[] UncompletedLevelOdds;
	[LitJson.JsonInclude] public RandomChestCategory[] CompletedLevelOdds;
	/// <summary>
	/// MaxLevelCompleted must reach this before GetRandomChest returns anything.
	/// </summary>
	[LitJson.JsonInclude] public int LevelReq = 4;
}

[System.Serializable]
public class NodeChestConfig
{
	[LitJson.JsonInclude] public int LevelsBetweenLowTierChest = 5;
	[LitJson.JsonInclude] public int LevelsBetweenMedTierChest = 20;
	[LitJson.JsonInclude] public int MidTierChestLevelOffset = 10;
	[LitJson.JsonInclude] public int LevelRequirement = 5;

}

[System.Serializable]
public class RandomChestCategory
{
	[LitJson.JsonInclude] public ChestType Type;
	[LitJson.JsonInclude] public float Probability;
}
