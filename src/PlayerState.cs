using System;
using System.Collections.Generic;
using gs.data;
using LANVANIA;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Player state.
/// </summary>
public static class PlayerState
{
	/// <summary>
	/// The name of the first level.
	/// </summary>
	public const string MAIN_LEVEL = "GameMain";

	/// <summary>
	/// The safety zone (number of levels ahead of current one that should be pre-downloaded).
	/// </summary>
	const int SAFETY_ZONE = 100;

	/// <summary>
	/// The playerStateChanged event.
	/// </summary>
	private static LANVANIAEvent _playerStateChanged = new LANVANIAEvent();
	/// <summary>
	/// Gets the playerStateChanged event, invoked when the player state changes.
	/// </summary>
	/// <value>The playerStateChanged event.</value>
	public static LANVANIAEvent PlayerStateChanged
	{
		get
		{
			return _playerStateChanged;
		}
	}

	/// <summary>
	/// Initializes player state.
	/// </summary>
	/// <param name="reset">If set to <c>true</c> reset.</param>
	public static void Init(bool reset = false)
	{
		// State changes from the client fire world events, recheck ids and request a reload
		// through forwardStateChange.
		ServiceManager.M3AClient.StateChangedEvent.Register(forwardStateChange);

		// force clear of local device id just in case the M3a client does not issue a config-changed event.
		checkClientIds();

		// Ids are checked again whenever the client config changes, as well as once above.
		ServiceManager.M3AClient.ConfigChangedEvent.Register(checkClientIds);

		if (reset)
		{
			ResetAll();
		}
		// The write is skipped anyway when the stored value is already 1, because SetValue only
		// writes changes.
		if(GetInt("displayVersion") != 1)
		{
			SetValue("displayVersion", 1);
		}
	}

	/// <summary>
	/// Controls how often we save the user state to the server.
	/// </summary>
	public static void UseSlowUpdateFrequency(bool slow) 
	{
		if (slow) 
		{
			// The value is in seconds of Time.realtimeSinceStartup between deferred pushes, as
			// used by CheckServerUpdate.
			_serverUpdateFrequency = 6f;
		}
		else 
		{
			_serverUpdateFrequency = 1f;
		}
	}

	/// <summary>
	/// Resets all.
	/// </summary>
	public static void ResetAll()
	{
		// Must run before clearAllScores, whose star total loops up to MaxLevelCompleted.
		MaxLevelCompleted = 0;
		clearAllScores();
		DeviceState.SetValue("lives", GameConfig.instance.DEFAULT_LIVES_COUNT);
		SetValue("favoriteCreature", string.Empty);
		SceneManager.LoadScene(MAIN_LEVEL);
	}

	/// <summary>
	/// Gets or sets the maximum level completed by the player.
	/// </summary>
	/// <value>The maximum level.</value>
	public static int MaxLevelCompleted {
		get {
			// The ceiling keeps loops such as level <= MaxLevelCompleted and small offsets above
			// it from overflowing int. A negative stored value reads as 0.
			int val = Mathf.Min(Mathf.Max (GetInt ("maxLevel"), 0),
				int.MaxValue - 100);
			return val;
		}
		set {
			// A value beyond the playable range is logged but still stored.
			if (value > GameManager.MaxPlayableLevel) {
				ServiceManager.M3AClient.LogCheater ("Trying to set player progress to {0} beyond available level {1}",
					value, GameManager.MaxPlayableLevel);
			}
			// Progress is pushed to the server at once, even when maxLevel below turns out
			// unchanged.
			VersionedProgress = value;
			// CurrentLevel, the unlocked level identifier and the event update only when maxLevel
			// actually changed. Setting the same value again leaves them alone.
			if (onChangeSetValue ("maxLevel", value)) {
				CurrentLevel = value + 1;

				string currentLevelNumberAsString = CurrentLevel.ToString ();
				ServiceManager.M3AClient.SetIdentifier(ClientRecordType.unlockedLevelId, currentLevelNumberAsString);

				WorldEventManager.TriggerEvent (WorldEventType.PLAYER_MAX_LEVEL_CHANGED);
			}
		}
	}

	/// <summary>
	/// Gets or sets the current level.
	/// </summary>
	/// <value>The current level.</value>
	public static int CurrentLevel
	{
		get
		{	
			int val = Mathf.Max(GetInt("currentLevel"), 1);
			return val;
		}

		set
		{
			onChangeSetValue("currentLevel", value);
		}
	}

	/// <summary>
	/// Gets or sets the player progress within the current progress version.
	/// </summary>
	public static int VersionedProgress {
		get {
			// The key resolves to "progress.1", so the progress version is fixed at 1.
			return GetInt ("progress." + 1.ToString());
		}
		set {
			SetValueNow ("progress." + 1.ToString(), value);
		}
	}

	/// <summary>
	/// Gets the player total star count.
	/// </summary>
	public static int TotalStarsEarned {
		get
		{	
			int val = Mathf.Max(GetInt("stars_earned"), 0);
			return val;
		}
		private set
		{
			SetValue("stars_earned", value);
		}
	}

	/// <summary>
	/// Gets or sets when the player just joined a clan
	/// </summary>
	public static bool HasJoinedClan
	{
		get
		{
			bool val = GetBool("joined_clan");
			return val;
		}

		private set
		{
			SetValue("joined_clan", value);
		}
	}

	public static string LastRequestId {
		get {
			return GetString("last_request_id");
		}
		set {
			SetValue("last_request_id", value);
		}
	}

	/// <summary>
	/// Quit Last Level
	/// </summary>
	public static bool HasQuitLastLevel
	{
		get
		{
			bool val = GetBool("quitLastLevel");
			return val;
		}

		set
		{
			SetValue("quitLastLevel", value);
		}
	}

	/// <summary>
	/// Updates HasJoinedClan based on user's clan state
	/// </summary>
	public static void UpdateHasJoinedClan()
	{
		if( ServiceManager.ClanService != null )
		{
			ClanModel userClan = ServiceManager.ClanService.MyClan;

			if( userClan != null )
			{
				HasJoinedClan = true;
			}
		}
	}

	/// <summary>
	/// Gets or sets whether player has already received a first time social benefit.
	/// </summary>
	public static bool HasReceivedSocialBenefit
	{
		get
		{
			bool val = HasValue("HasReceivedSocialBenefit") && GetBool("HasReceivedSocialBenefit");
			return val;
		}

		set
		{
			SetValue("HasReceivedSocialBenefit", value);
		}
	}

	/// <summary>
	/// Gets the lifetime soft currency player earned.
	/// </summary>
	public static int LifetimeLeaves
	{
		get
		{
			return GetInt("lifetime_soft_currency");
		}
	}

	/// <summary>
	/// Gets whether the player is a classified as a payer.
	/// </summary>
	public static bool IsPayer
	{
		get
		{
			return GetInt("lifetime_paid_hard_currency") > 0;
		}
	}

	public static void SetAdTimestamp(AdPlacement placement, long timestamp)
	{
		// There is one timestamp and one play count per placement, keyed by the enum name.
		onChangeSetValue("AdCooldown_" + placement.ToString (), timestamp);
	}

	public static long GetAdTimestamp(AdPlacement placement)
	{
		return GetLong ("AdCooldown_" + placement.ToString ());
	}

	public static void SetAdPlayCount(AdPlacement placement, int count)
	{
		onChangeSetValue("AdCount_" + placement.ToString (), count);
	}

	public static int GetAdPlayCount(AdPlacement placement)
	{
		return GetInt ("AdCount_" + placement.ToString ());
	}

	/// <summary>
	/// Start (UTC seconds) and length of the current run of rewarded lives videos: the lives ad
	/// placement's timestamp and play count.
	/// </summary>
	public static long AdcolonyVideoSequenceTimestamp
	{
		get { return GetAdTimestamp(AdPlacement.Lives); }
		set { SetAdTimestamp(AdPlacement.Lives, value); }
	}

	public static int AdcolonyVideoSequencePlayCount
	{
		get { return GetAdPlayCount(AdPlacement.Lives); }
		set { SetAdPlayCount(AdPlacement.Lives, value); }
	}

	/// <summary>
	/// Counts # of levels completed which will determine when to show a reminder for 
	/// player to revisit parks within Safari Live.
	/// </summary>
	public static int SafariReminderCounter
	{
		get
		{
			int val = 0;
			val = GetInt ("safariReminderCount");
			return val;
		}
		set
		{
			SetValue("safariReminderCount", value);
		}
	}

	/// <summary>
	/// Gets whether Node Chest has been earned on this level attempt. Defaults to 0, or level # when earned.
	/// </summary>
	public static int LevelNodeChestEarned
	{
		get
		{
			int val = 0;
			val = GetInt("levelNodeChestEarned");
			return val;
		}
		set
		{
			SetValue("levelNodeChestEarned", value);
		}
	}

	/// <summary>
	/// Gets the amount player has of the hard currency.
	/// </summary>
	/// <returns>The hard currency.</returns>
	public static int GetHardCurrency()
	{
		return LANVANIA.Currency.HardCurrency.Total;
	}

	/// <summary>
	/// Gets the amount player has of the soft currency - leaves.
	/// </summary>
	/// <returns>The leaves balance.</returns>
	public static int GetLeavesBalance()
	{
		return GetInt ("inventory.leaves");
	}

	public static void DebugClearHardCurrency ()
	{
		LANVANIA.Currency.HardCurrency.Set (purchased: false, value: 0);
		LANVANIA.Currency.HardCurrency.Set (purchased: true, value: 0);
		WorldEventManager.TriggerEvent(WorldEventType.HARD_CURRENCY_CHANGED);
	}

	public static void DebugClearLeaves()
	{
		SetValue ("inventory.leaves", 0);
		WorldEventManager.TriggerEvent(WorldEventType.LEAVES_CHANGED);
	}


	/// <summary>
	/// Adds a game bonus.
	/// </summary>
	/// <param name="item">Item.</param>
	/// <param name="addReason">The reason for adding.</param>
	/// <param name="isPurchased">Is this a bonus that the player purchased?</param>
	public static void AddGameBonus(RedeemableItem item, string addReason, bool isPurchased = false)
	{
		addGameBonusInternal(item, addReason, isPurchased);
		// The reason doubles as the bundle id in analytics.
		string bundleId = addReason;
		var bundleItems = new List<RedeemableItem>();
		bundleItems.Add(item);
		logGameBonus(bundleItems, bundleId);
	}

	/// <summary>
	/// Adds multiple game bonus items.
	/// </summary>
	/// <param name="items">Items.</param>
	/// <param name="addReason">The reason for adding.</param>
	/// <param name="isPurchased">Is this a bundle that the player purchased?</param>
	public static void AddGameBonus(List<RedeemableItem> items, string addReason, bool isPurchased = false)
	{
		// A null list grants and logs nothing.
		if (items != null)
		{
			foreach (RedeemableItem item in items)
			{
				addGameBonusInternal(item, addReason, isPurchased);
			}
			logGameBonus(items, addReason);
		}
	}

	/// <summary>
	/// Adds a friend gift from Inbox
	/// </summary>
	public static void AddFriendMailGift(RedeemableItem item, string senderId)
	{
		addGiftInternal(item, senderId, "Mail");
	}

	public static void AddFriendClanGift(RedeemableItem item, string senderId)
	{
		addGiftInternal(item, senderId, "Clan");
	}

	public static void AddAdminMailGift(RedeemableItem item, string senderId, bool isRepayment)
	{
		// Protocol hack, admin messages attempt to fulfill off-server bundle gifts
		// which are often amounts of 1440 of Regeneration lives.  Instead of 
		// replacing this decision in the admin messages, we clamp the Regeneration
		// time at one day worth of Regeneration.
		var unlimitedItem = item as UnlimitedLivesItem;
		// Amounts up to 1440 pass unchanged. For example, 2000 minutes becomes 1440.
		if (unlimitedItem != null && unlimitedItem.Amount > 24 * 60)
		{
			item = RedeemableItem.Create(item.Type, 24 * 60); // 24 hours * (60 minutes per hour) = 1 day
		}

		addGiftInternal(item, senderId, "Mail", isRepayment);
	}

	/// <summary>
	/// Adds a purchased product to the player's inventory.
	/// </summary>
	/// <param name="sku">The product Sku that was purchased.</param>
	/// <param name="receipt">Receipt Id.</param>
	/// <param name="transactionId">Transaction identifier for Apple purchases.</param>
	/// <param name="transactionDetails">Transaction details for Apple purchases.</param>
	/// <param name="localizedPrice">Localized Price of sku.</param>
	/// <param name="items">Collection of items to grant to the player.</param>
	public static void AddPurchasedProduct(string sku, string receipt, string transactionId, string transactionDetails, string localizedPrice, List<RedeemableItem> items)
	{
		if (items  != null)
		{
			foreach(RedeemableItem item in items)
			{
				// Hard currency is redeemed as purchased directly, bypassing AddGameBonus and its
				// bonus analytics. Other items go through AddGameBonus with the sku as reason.
				if (item.Type == ResourceType.HardCurrency.ToString())
				{
					//never log HC as an exchange so that the analytics do not get out of wack
					addItemInternal(item, true);
				}
				else
				{
					AddGameBonus(item, sku, true);
				}
			}
			// Must follow the redemption loop, because logPurchase reads
			// PiggyBankManager.LastRedeemedAmount for piggy bank items.
			logPurchase(items, sku, receipt, transactionId, transactionDetails, localizedPrice);
			ServiceManager.M3AClient.SetIdentifier (ClientRecordType.purchasedAt, Util.GetUTCSeconds().ToString ());
			paid();
		}
	}

	/// <summary>
	/// Check if the given exchange can take place.
	/// </summary>
	/// <param name='resource'>
	/// Resource.
	/// </param>
	/// <param name='cost'>
	/// Cost.
	/// </param>
	/// <param name='itemsToAward'>
	/// Items to award.
	/// </param>
	public static bool CanExchange(ResourceType resource, int cost, List<RedeemableItem> itemsToAward)
	{
		bool canExchange = false;
		int balance = 0;

		switch(resource)
		{
		case ResourceType.HardCurrency:
			balance = GetHardCurrency ();
			break;
		case ResourceType.Leaves:
			balance = GetLeavesBalance ();
			break;
		default:
			Log.Warning(typeof(PlayerState), "Unknown resource type: " + resource.ToString());
			break;
		}

		// A cost of zero or less is always refused, even with a balance. itemsToAward must not be
		// null once this check passes, because the loop below would throw.
		if (balance >= cost && cost > 0)
		{
			bool allItemsValid = true;
			foreach (RedeemableItem item in itemsToAward)
			{
				if (item != null 
				    && !(item is NullRedeemableItem))
				{
					canExchange = true;
				}
				else
				{
					allItemsValid = false;
					string message = "Null redemption item";
					ServiceManager.Analytics.AppError("invalid_exchange", message);
				}
			}

			// One null or NullRedeemableItem entry rejects the whole exchange. An empty list
			// passes this check, so only the balance and cost decide.
			canExchange = allItemsValid;
		}
		else
		{
			Log.Debug(typeof(PlayerState), string.Format("Cannot add to inventory, not enough currency of type {0} " +
				"(balance={1}, cost {2})", resource.ToString(), balance, cost.ToString()));
		}

		return canExchange;
	}

	/// <summary>
	/// Try to exchange the given amount of the specified resource for the given items.
	/// </summary>
	/// <param name="resource">Resource.</param>
	/// <param name="cost">Cost.</param>
	/// <param name="itemsToAward">Items to award.</param>
	/// <returns>True if success, false otherwise.</returns>
	public static bool Exchange(string exchangeId, ResourceType resource, int totalCost, List<RedeemableItem> itemsToAward)
	{
		bool success = false;

		if (CanExchange(resource, totalCost, itemsToAward))
		{
			// The balance is read before the spend so the per-item audit below walks down from the
			// pre-purchase figure. For example, a balance of 50 with costs 8, 1, 1 audits 50 to
			// 42, 42 to 41, then 41 to 40. It reads hard currency whatever the resource, and only
			// the hard currency branch uses it.
			int oldBalance = GetHardCurrency();
			{
				{
					switch(resource)
					{
						case ResourceType.HardCurrency:
							consumeHardCurrency (totalCost);
							break;
						case ResourceType.Leaves:
							consumeLeaves (totalCost);
							break;
						default:
							Log.Warning(typeof(PlayerState), "Unknown resource type: " + resource);
							break;
					};

					if (resource == ResourceType.HardCurrency)
					{
						var costs = getAnalyticsCosts(itemsToAward, totalCost);
						// Relies on getAnalyticsCosts returning exactly one cost per item, in item
						// order.
						Assert.That(costs.Count == itemsToAward.Count, "getCosts did not fulfill its contract");
						int hardCurrency = oldBalance;
						for (int i=0; i<itemsToAward.Count; i++)
						{
							var item = itemsToAward[i];
							int costPerItem = costs[i];
							// Item balances are read before and after redemption so the audit
							// records what this item moved from and to.
							var fromOld = item.Balance;
							addItemInternal(item, false);
							var fromNew = item.Balance;
							int newHardCurrency = hardCurrency - costPerItem;
							
							ServiceManager.Analytics.GameItemBuy(resource, costPerItem, item.Type, item.Amount, fromNew, exchangeId);

							ServiceManager.AuditLogger.AuditCoinsSpent(item.Type, fromOld, hardCurrency, item.Amount, costPerItem, fromNew, newHardCurrency);
							hardCurrency = newHardCurrency;
						}
					}
					else if (resource == ResourceType.Leaves)
					{
						foreach (RedeemableItem item in itemsToAward)
						{
							addItemInternal(item, false);
						}
						ServiceManager.Analytics.GameItemBuy(resource, totalCost, string.Empty, 0, 0, exchangeId);
					}
					else
					{
						int cost = totalCost;
						for (int i=0; i<itemsToAward.Count; i++)
						{
							var item = itemsToAward[i];
							addItemInternal(item, false);
							ServiceManager.Analytics.GameItemBuy(resource, cost, item.Type, item.Amount, item.Balance, exchangeId);
							cost = 0; // Once we did deduce the entire cost of the purchase (see getCosts), the remaining items are free gifts.
						}
					}

					success = true;
				}
			}
		}

		return success;
	}

	#region Powerups

	/// <summary>
	/// Gets the count of the given powerup the player currently has.
	/// </summary>
	/// <returns>The powerup count.</returns>
	/// <param name="powerupType">Powerup type.</param>
	public static int GetPowerups(BoosterType powerupType)
	{
		return GetInt("inventory." + powerupType.ToString().ToLower());
	}

	/// <summary>
	/// Adds the given type of powerup to the inventory.
	/// </summary>
	/// <param name="powerupType">Type of powerup to add.</param>
	/// <param name="amount">Amount.</param>
	public static void AddPowerups(BoosterType powerupType, int amount)
	{
		if (amount > 0)
		{
			var charName = powerupType.ToString().ToLower();
			var invKey = "inventory." + charName;
			SetValue(invKey, GetInt(invKey) + amount);
			WorldEventManager.TriggerEvent(WorldEventType.BOOSTER_CHANGED, powerupType);
		}
		else
		{
			Log.Warning(typeof(PlayerState), "Trying to add a non-positive number of lives, ignored.");
		}
	}

	/// <summary>
	/// Consumes a powerup of a given type.
	/// </summary>
	/// <param name="powerupType">Powerup type.</param>
	public static void ConsumePowerup(BoosterType powerupType)
	{
		var invKey = "inventory." + powerupType.ToString().ToLower();
		int num = GetInt(invKey);
		
		// The count never goes below 0, and a refused consume sends no analytics or event.
		if (num < 1)
		{
			Log.Warning(typeof(PlayerState), "Cannot consume more powerups than you have.");
		}
		else
		{
			SetValue(invKey, num - 1);
			ServiceManager.Analytics.GamePowerup(powerupType);
			WorldEventManager.TriggerEvent(WorldEventType.BOOSTER_CHANGED, powerupType);
		}
	}

	#endregion

	public static void IncrementLevelAttempts(int levelNum)
	{
		var levelAttemptsKey = "levels." + levelNum.ToString() + ".attempts";
		int attempts = 0;

		if (HasValue(levelAttemptsKey))
		{
			attempts = GetInt (levelAttemptsKey);
		}
		
		SetValue(levelAttemptsKey, attempts + 1);
	}

	/// <summary>
	/// Update level data to record win.
	/// </summary>
	/// <param name="levelNum">Level number.</param>
	/// <param name="score">Score.</param>
	/// <param name="stars">Number of stars earned.</param>
	/// <param name="won">True if player won, false otherwise.</param>
	public static void CompleteLevel(int levelNum, int score, int stars, bool won = true)
	{
		var levelKey = "levels." + levelNum.ToString();
		int attempts = 0;
		int newScore = score;
		int oldStars = 0;
		int newStars = stars;

		LevelRecord record = GetLevelRecord(levelNum);

		if (record != null)
		{

			// Attempts are carried over unchanged; IncrementLevelAttempts is what counts attempts.
			attempts = record.Attempts;
			oldStars = record.Stars;

			if (record.Score > score)
			{
				newScore = record.Score;
			}


			if (oldStars >= stars)
			{
				newStars = oldStars;
			}
			else
			{
				// more stars!
				GameManager.PostGameInfo.updateStars = true;
			}
		}
		LevelRecord newRecord
			= new LevelRecord(score:newScore, stars: newStars, attempts: attempts, timestamp: Util.GetUTCSeconds());
		
		SetValue(levelKey, newRecord.ToObject());

		if (won)
		{
			// Matches when there was no record, when the score ties the best, or when it beats it.
			if (score == newScore)
			{
				GameManager.PostGameInfo.newHighScore = true;
			}

			// A level with no stars recorded before counts as a first completion, whether or not a
			// record existed.
			if (oldStars <= 0) // was a new level position in the map
			{
				GameManager.PostGameInfo.firstTimeLevelCompleted = true;
			}

			if (MaxLevelCompleted >= GameConfig.instance.LevelRequirementForSoft)
			{
				// calculate number of leaves that should be given due to new stars
				for (int starIndex = 1; starIndex <= stars; starIndex++)
				{
					// Rewards are paid only for stars above the previous best and within the
					// reward table. For example, a previous best of 1 and 3 stars now pays
					// SoftRewardForStars[1] and [2].
					if (starIndex > oldStars && starIndex <= GameConfig.instance.SoftRewardForStars.Length)
					{
						var item = new LeavesCurrencyItem(GameConfig.instance.SoftRewardForStars[starIndex - 1]);
						if (item.Amount > 0)
						{
							AddGameBonus(item, "StarReward");
						}
					}
				}
				SetValue("previousStarCount", oldStars); // set this so that the value isn't 0 while the player is looking at stars, which is confusing. bug 3105
			}

			// Special hard currency for star chest
			int earnedStars = stars - oldStars;

			if (GameConfig.instance.Mode.StarChestEnabled &&
			    MaxLevelCompleted >= GameConfig.instance.StarChest.MinimumLevelRequired &&
			    earnedStars > 0)
			{
				// Star currency is added only while below the requirement, but one grant can pass
				// it. For example, a requirement of 10, a balance of 9 and 3 earned stars gives
				// 12.
				if (GetStarCurrency() < GameConfig.instance.StarChest.StarsRequired)
				{
					UpdateStarCurrency(earnedStars);
				}
			}



			if (earnedStars > 0)
			{
				SetValue("newStarCount", earnedStars);	// this is used to show animated star earnings in the level node screen. Defaults to 0.
			}
			else
			{
				SetValue("newStarCount", 0);	// edge case
			}


			// Get Chest for level node
			if ( GameConfig.instance.Mode.CardsEnabled
				&& (MaxLevelCompleted > GameConfig.instance.Gacha.NodeChest.LevelRequirement) 
				&& (record != null && record.Score <= 0)
				&& (levelNum > 0) )
			{
				// LevelsBetweenMedTierChest and LevelsBetweenLowTierChest must be non-zero,
				// because % by zero throws. For example, with an offset of 2 and a spacing of 4,
				// the mid-tier check matches levels 2, 6 and 10.
				if ((((levelNum - GameConfig.instance.Gacha.NodeChest.MidTierChestLevelOffset)
					% GameConfig.instance.Gacha.NodeChest.LevelsBetweenMedTierChest) == 0) // 1st level chest on level 2
					|| (levelNum % GameConfig.instance.Gacha.NodeChest.LevelsBetweenLowTierChest) == 0 ) // 2nd level chest on level 4
				{
					// Stores the level number that earned the chest; 0 means none.
					LevelNodeChestEarned = levelNum;
				}
			}

			// Save updates to total star count
			TotalStarsEarned = calculateNewStarTotal();

			// Track # of levels played since last safari reminder with the exception of noob.
			if(MaxLevelCompleted > GameConfig.instance.LevelToStartSafariReminder)
			{
				SafariReminderCounter++;
			}
		}
	}

	/// <summary>
	/// Recalculates the new star total based on stars earned so far.
	/// </summary>
	/// <returns>The new star total.</returns>
	private static int calculateNewStarTotal()
	{
		int newTotal = 0;

		// sum stars earned in levels the player has attempted
		for (int level=1; level <= MaxLevelCompleted; level++)
		{
			LevelRecord record = PlayerState.GetLevelRecord(level);

			// stop counting at the first level that has no record
			if (record != null)
			{
				newTotal += record.Stars;
			}
			else
			{
				break;
			}
		}

		return newTotal;
	}

	/// <summary>
	/// Gets the number of stars the player had before winning a level.
	/// </summary>
	/// <returns>Number of stars the player had before winning a level.</returns>
	public static int GetPreviousStarsForLevel()
	{
		string previousStarsKey = "previousStarCount";
		int previousStars = 0;
		if (HasValue(previousStarsKey))
		{
			previousStars = GetInt(previousStarsKey);
		}
		return previousStars;
	}

	/// <summary>
	/// Gets the number of stars the player just won in this level.
	/// </summary>
	/// <returns>Number of stars the player just won in this level.</returns>
	public static int GetNewStarsForLevel()
	{
		string newStarsKey = "newStarCount";
		int newStars = 0;
		if (HasValue(newStarsKey))
		{
			newStars = GetInt(newStarsKey);
		}
		return newStars;
	}

	/// <summary>
	/// Gets the star currency the player has earned from past levels in the game.
	/// </summary>
	/// <returns>The star currency.</returns>
	public static int GetStarCurrency()
	{
		int numStars = 0;
		string starCurrencyKey = "inventory.stars";
		if (HasValue(starCurrencyKey))
		{
			numStars = GetInt(starCurrencyKey);
		}
		return numStars;
	}

	/// <summary>
	/// Updates the star currency balance.
	/// </summary>
	/// <param name="byAmount">By amount.</param>
	public static void UpdateStarCurrency(int byAmount)
	{
		int numStars = 0;
		string starCurrencyKey = "inventory.stars";
		if (HasValue(starCurrencyKey))
		{
			numStars = GetInt(starCurrencyKey);
		}
		int newBalance = numStars + byAmount;

		SetValue(starCurrencyKey, newBalance);
	}


	/// <summary>
	/// Deduct the starChest cost and mark the chest as opened.
	/// </summary>
	public static void StarChestOpened()
	{
		var starCurrencyKey = "inventory.stars";
		var balance = GetInt(starCurrencyKey);
		var newBalance = balance - GameConfig.instance.StarChest.StarsRequired;

		SetValue(starCurrencyKey, newBalance);
	}
	/// <summary>
	/// Clears all scores.
	/// </summary>
	private static void clearAllScores()
	{
		// The whole "levels" object is replaced first, so records above MaxResidentLevel are
		// dropped rather than left behind.
		SetValue("levels", Data.Obj());

		int maxLevel = GameConfig.instance.MaxResidentLevel;
		// Inclusive of MaxResidentLevel, and includes level 0.
		for (int levelNum = 0; levelNum <= maxLevel; ++levelNum)
		{
			var levelKey = "levels." + levelNum.ToString();
			LevelRecord level = new LevelRecord(score:0, stars: 0, attempts: 0, timestamp: 0);
			SetValue(levelKey, level.ToObject());
		}

		TotalStarsEarned = calculateNewStarTotal();
	}

	/// <summary>
	/// Gets a struct containing all the data for a level.
	/// </summary>
	/// <param name="levelNum">Level number.</param>
	/// <returns>Level record, null if one doesn't exist.</returns>
	public static LevelRecord GetLevelRecord(int levelNum)
	{
		LevelRecord level = null;
		
		var levelKey = "levels." + levelNum.ToString();
		object levelValue = GetValue(levelKey);

		if (levelValue != null)
		{
			level = LevelRecord.FromObject(levelValue);
		}
		
		return level;
	}

	/// <summary>
	/// Returns true if the player has played a level before.
	/// </summary>
	/// <param name="levelNum">Level number.</param>
	public static bool HasPlayedLevel(int levelNum)
	{
		bool isUnlockedLevel = false;
		
		LevelRecord levelInfo = GetLevelRecord(levelNum);
		
		// status: unlocked?
		if (MaxLevelCompleted >= levelNum || (levelInfo != null && levelInfo.Attempts > 1))
		{
			isUnlockedLevel = true;
		}
		
		return isUnlockedLevel;
	}

	#region FTUE
	/// <summary>
	/// Plays the ftue.
	/// </summary>
	/// <param name="level">Level.</param>
	/// <param name="hasPlayed">If set to <c>true</c> has played.</param>
	public static void PlayFtue(int level, bool hasPlayed)
	{
		int max = GetInt("ftue.level");

		if (level > max)
		{
			SetValue("ftue.level", level);
			SetValue("ftue.updatedAt", Util.GetUTCSeconds());
		}
	}
	#endregion

	#region Tokens
	/// <summary>
	/// Sets the tutorial flag by the tutID for it.
	/// </summary>
	/// <param name="tutID">Tut I.</param> name of the tutorial
	/// <param name="flag">If set to <c>true</c> flag.</param> default true
	public static void TutorialCompleted(string tutID, bool flag = true)
	{
		string tutKey = "tutorialDone." + tutID;
		SetValue(tutKey, flag);
		WorldEventManager.TriggerEvent (WorldEventType.TUTORIAL_COMPLETED, tutID);
	}

	/// <summary>
	/// have you seen this tutID before?
	/// </summary>
	/// <returns><c>true</c>, if tutorial completed was ised, <c>false</c> otherwise.</returns>
	/// <param name="tutID">Tut I.</param>
	public static bool IsTutorialCompleted(string tutID)
	{
		bool isTut = false;
		// While a soak run is active every tutorial reports as completed.
		if (GameManager.SoakActive)
		{
			isTut = true;
		}
		else
		{
			string tutKey = "tutorialDone." + tutID;
			if (HasValue(tutKey))
			{
				isTut = GetBool(tutKey);
			}
		}
		
		return isTut;
	}
	#endregion

	#region Creatures
	/// <summary>
	/// Favories the creature.
	/// </summary>
	/// <param name="creatureName">Creature name.</param>
	public static void FavoriteCreature(string creatureName)
	{
		string oldFaveCreature = GetFavoriteCreature();
		// Nothing happens when the creature is already the favorite. The analytics event receives
		// the previous name.
		if (oldFaveCreature != creatureName)
		{
			string favCreatureKey = "favoriteCreature";
			SetValue(favCreatureKey, creatureName);

			ServiceManager.Analytics.AnimalFavorited (animalId: creatureName, animalFrom: oldFaveCreature);
			WorldEventManager.TriggerEvent(WorldEventType.ANIMAL_FAVORITED, creatureName);
		}
	}

	/// <summary>
	/// Sets the hat of the favorite creature.
	/// </summary>
	/// <param name="animalName">animal name.</param>
	/// <param name="hatName">Hat name.</param>
	public static void SetFavoriteHat(string animalName, string hatName)
	{
		// A null or empty animal name is ignored entirely.
		bool inputValid = string.IsNullOrEmpty(animalName) == false;
		if ( inputValid )
		{
            // An unchanged hat writes nothing and fires no event.
            if (GetFavoriteHat(animalName) != hatName)
            {
                if (string.IsNullOrEmpty(hatName))
                {
                    Log.Debug(typeof(PlayerState), "Hat removed");
                }
                else
                {
                    Log.Debug(typeof(PlayerState), "Hat changed to : " + hatName);
                }

                string favCreatureHatKey = "favoriteHat."+animalName;
                SetValue(favCreatureHatKey, hatName);
                WorldEventManager.TriggerEvent(WorldEventType.HAT_FAVORITED, animalName);
            }
		}
	}

	/// <summary>
	/// Gets the animal's booster usage rank.
	/// </summary>
	/// <param name="animalName">Animal name.</param>
	public static int GetAnimalBoosterRank(string animalName)
	{
		int rank = 0;
		if (!string.IsNullOrEmpty(animalName))
		{
			string key = "AnimalBoosterRank." + animalName;
			rank = GetInt (key);
		}
		return rank;
	}
	/// <summary>
	/// Increments the rank this animal uses their booster. (on usage of that animal's air kick, or the booster onscreen usage for expert mode)
	/// </summary>
	/// <param name="animalName">Animal name.</param>
	public static void IncrementAnimalBoosterRank(string animalName)
	{
		if (!string.IsNullOrEmpty(animalName))
		{
			string key = "AnimalBoosterRank." + animalName;
			int curValue = GetInt (key) + 1;
			SetValue (key, curValue);
		}
	}
	
	public static string GetFavoriteHat(string animalName)
	{
		var favoriteHatKey = "favoriteHat." +animalName;

		return GetString(favoriteHatKey);
	}


	public static void SetSpecialProp(string animalName, bool flag)
	{
		string favCreatureHatKey = "specialProp." + animalName;
		SetValue(favCreatureHatKey, flag);
		WorldEventManager.TriggerEvent(WorldEventType.HAT_FAVORITED, animalName);
	}
	
	public static bool IsSpecialProp(string animalName)
	{
		string favCreatureHatKey = "specialProp." + animalName;
		return GetBool(favCreatureHatKey);
	}

	/// <summary>
	/// Unlock the given hat.
	/// </summary>
	/// <param name="hatName">Hat name.</param>
	public static void UnlockHat(string hatName)
	{
		string unlockedHatKey = "hats." + hatName;
		unlockHatInternal(unlockedHatKey, hatName);
	}
	
	/// <summary>
	/// Determines if a hat is unlocked.
	/// </summary>
	/// <returns><c>true</c> if this instance is given hat unlocked; otherwise, <c>false</c>.</returns>
	/// <param name="hatName">Hat name.</param>
	public static bool IsHatUnlocked(string hatName, string animalName = null)
	{
		string unlockedHatKey = "hats." + hatName;

		// A null or empty hat name means no hat and always counts as unlocked. Otherwise only the
		// presence of the key matters.
		bool isUnlocked = string.IsNullOrEmpty(hatName) || HasValue(unlockedHatKey);
		
		if ( !isUnlocked )
		{
			// check for an animal specific hat...
			isUnlocked = IsAnimalSpecificHatUnlocked(animalName, hatName);
		}
		
		return isUnlocked;
	}

	public static bool IsAnimalSpecificHatUnlocked(string animalName, string hatName)
	{
		bool isUnlocked = false;
		string unlockedHatKey = "hats." + animalName + "." + hatName;
		if (HasValue(unlockedHatKey))
		{
			isUnlocked = true;
		}
		return isUnlocked;
	}

	public static void UnlockAnimalSpecificHat(string animalName, string hatName)
	{
		string unlockedHatKey = "hats." + animalName + "." + hatName;
		unlockHatInternal(unlockedHatKey, hatName);
	}

	/// <summary>
	/// Process the unlock of a new hat.
	/// </summary>
	/// <param name="key"></param>
	/// <param name="hatName"></param>
	private static void unlockHatInternal(string key, string hatName)
	{
		SetValue(key, true);
		SetValue("newestHat", hatName);
		
		// Both counters rise on every call, including for a hat already unlocked.
		IncrementInt("earned_hat_count");
		IncrementInt("unique_hat_count");
	}

	/// <summary>
	/// Sets the given park as having the intro completed (shown the player)
	/// </summary>
	/// <param name="parkID">Park I.</param>
	public static void SafariParkIntroViewed(string parkID)
	{
		string parkRef = "parkIntroViewed." + parkID;
		SetValue(parkRef, true);
	}

	/// <summary>
	/// Determines if the safari park intro has been played
	/// </summary>
	/// <returns><c>true</c>, if safari park intro has played, <c>false</c> otherwise.</returns>
	/// <param name="parkID">Park I.</param>
	public static bool HasSafariParkIntroPlayed(string parkID)
	{
		string parkRef = "parkIntroViewed." + parkID;
		// Only the empty string is treated as having no intro.
		return (parkID == string.Empty) || HasValue(parkRef);
	}

	/// <summary>
	/// Gets the newest hat that was just unlocked.
	/// </summary>
	/// <returns>The newest hat.</returns>
	public static string GetNewestHat()
	{
		var newestHatKey = "newestHat";
		return GetString(newestHatKey);
	}

	/// <summary>
	/// Clears the newest hat.
	/// </summary>
	public static void ClearNewestHat()
	{
		var newestHatKey = "newestHat";
		SetValue(newestHatKey, string.Empty);
	}

	#endregion
	#region Safari

	/// <summary>
	/// [obsolete] Determines whether the player has seen a safari-related verbal tutorial.
	/// </summary>
	/// <returns><c>true</c> if player has seen a safari-related verbal tutorial; otherwise, <c>false</c>.</returns>
	public static bool HasShownForcedParkReminder()
	{
		bool hasShown = false;
		string sVisiting = "visitReminder";
		if (HasValue(sVisiting)) {
			hasShown = true;
		}
		return hasShown;
	}

	/// <summary>
	/// [obsolete] Watcher calls this when tutorial has completed.
	/// </summary>
	public static void ForcedParkReminderShown()
	{
		string sVisiting = "visitReminder";
		SetValue (sVisiting, true);
	}

	/// <summary>
	/// Keeps track of what stage the last task was so they don't repeat
	/// </summary>
	public static void SaveNextSafariNodeInfo(SafariNodeStageData data, string parkName, InventoryExchange nodeExchange, bool isNew)
	{

		int currentCost = 0;
		if(nodeExchange != null)
		{
			currentCost = nodeExchange.Cost;

		}

		bool readyToSave = false;
		if(isNew)
		{

			int lastKnownCost = GetInt("safariLastCost");
			// A new task replaces the saved one only when none is saved or the new one is cheaper.
			// For example, with 50 saved, a cost of 30 replaces it and a cost of 80 is ignored.
			// Non-new tasks always save.
			if(lastKnownCost <= 0 || currentCost < lastKnownCost)
			{	//save this new one first!
				readyToSave = true;
			}
				
		}
		else
		{

			readyToSave = true;

		}

		// With null data nothing is written, even when saving was due.
		if(readyToSave && data != null)
		{
			

			onChangeSetValue("safariLastDesc",data.DescriptionLocKey);
			onChangeSetValue("safariLastCost",currentCost);
			onChangeSetValue("safariLastIcon",data.IconName);
			onChangeSetValue("safariLastParkName",parkName);
		}
			
	}

	/// <summary>
	/// Used by home screen to flag if the next task animation has been seen
	/// </summary>
	/// <returns><c>true</c>, if next task anim was set, <c>false</c> otherwise.</returns>
	public static bool HasSeenNextParkTaskAnim()
	{
		var nextTaskKey = "shownNextTask";
		return GetBool(nextTaskKey);
	}

	/// <summary>
	/// Mark when the next task animation was shown
	/// </summary>
	/// <param name="shown">If set to <c>true</c> shown.</param>
	public static void NextParkTaskAnimShown(bool shown = true)
	{
		var nextTaskKey = "shownNextTask";
		SetValue(nextTaskKey, shown);
	}

	/// <summary>
	/// Clears the last task info.
	/// </summary>
	public static void ClearNextSafariNodeInfo()
	{

		SetValue("safariLastDesc",string.Empty);
		SetValue("safariLastCost",0);
		SetValue("safariLastIcon",string.Empty);
		SetValue("safariLastParkName", string.Empty);
	}

	/// <summary>
	/// Returns the cost of the last task shown.
	/// </summary>
	/// <returns>The last safari cost.</returns>
	public static int GetLastSafariCost()
	{ 
		int lastCost = 0;
		if(HasValue("safariLastCost"))
		{
			lastCost = GetInt("safariLastCost");
		}
		return lastCost;
	}

	/// <summary>
	/// Returns the last task's park name
	/// </summary>
	/// <returns>The last safari park name.</returns>
	public static string GetLastSafariParkName()
	{
		string lastName = string.Empty;
		if(HasValue("safariLastParkName"))
		{
			lastName = GetString("safariLastParkName");
		}
		return lastName;
	}

	/// <summary>
	/// Gets the last tasks's description loc key
	/// </summary>
	/// <returns>The last safari desc.</returns>
	public static string GetLastSafariDesc()
	{
		string lastDesc = string.Empty;
		if(HasValue("safariLastDesc"))
		{
			lastDesc = GetString("safariLastDesc");
		}
		return lastDesc;
	}

	/// <summary>
	/// Gets the last taks's icon name
	/// </summary>
	/// <returns>The last safari icon.</returns>
	public static string GetLastSafariIcon()
	{
		string lastIcon = string.Empty;
		if(HasValue("safariLastIcon"))
		{
			lastIcon = GetString("safariLastIcon");
		}
		return lastIcon;
	}

	/// <summary>
	/// Determines whether the named park stage has been completed
	/// </summary>
	/// <returns><c>true</c> if is safari stage complete the specified parkStage; otherwise, <c>false</c>.</returns>
	/// <param name="parkStepId">Park step id.</param>
	public static bool IsParkStepComplete(string parkStepId)
	{
		bool isComplete = false;
		string stageKey = "parkStep." + parkStepId;
		if(HasValue(stageKey))
		{
			isComplete = GetBool (stageKey);
		}
		return isComplete;
	}

	/// <summary>
	/// The stage a park node has reached: how many of its stages are complete.
	/// </summary>
	public static int GetSafariNodeStage(string nodeId)
	{
		int stage = 0;
		SafariNodeData node = null;
		foreach (SafariData park in SafariConfig.instance.WorldList)
		{
			node = park.UnlockNodes.Find(n => n.UniqueID == nodeId);
			if (node != null)
			{
				stage = node.Stages.FindAll(s => IsParkStepComplete(s.StageId)).Count;
				break;
			}
		}
		return stage;
	}

	/// <summary>
	/// Flags a safari park stage as completed
	/// </summary>
	/// <param name="parkStepId">Park step id.</param>
	/// <param name="completed">If set to <c>true</c> completed.</param>
	public static void CompleteParkStep(string parkStepId, bool completed = true)
	{
		string stageKey = "parkStep." + parkStepId;
		SetValue (stageKey, completed);
		// The reminder counter resets on every call, including when completed is false.
		SafariReminderCounter = 0;	// Reset everytime player completes a stage.
	}

	/// <summary>
	/// Save the name of the last park the player "saw"
	/// </summary>
	/// <param name="name">Park name.</param>
	public static void SetLastSafariParkLoaded(string name)
	{
		SetValue("lastParkLoaded",name);
	}

	/// <summary>
	/// Gets the name of the last safari park loaded
	/// </summary>
	/// <returns>The last safari park loaded.</returns>
	public static string GetLastSafariParkLoaded()
	{
		string lastPark = string.Empty;
		if(HasValue("lastParkLoaded"))
		{
			lastPark = GetString("lastParkLoaded");
		}

		// Check and default to the first park.
		if(string.IsNullOrEmpty(lastPark))
		{
			// An empty or missing value falls back to this park.
			lastPark = "RnForest_Park_A";
		}

		return lastPark;
	}

	/// <summary>
	/// Unlocks the animal with the specifc id
	/// </summary>
	/// <param name="animalId">Animal id.</param>
	public static void UnlockAnimal(string animalId)
	{
		string animalKey = "animals." + animalId;
		SetValue(animalKey, true);

		// The first unlock gives rank 1 at no card cost. A later unlock after LockAnimal keeps the
		// existing rank.
		if(GetAnimalRank(animalId) <= 0)
		{
			IncrementAnimalRank (animalId);
		}

		WorldEventManager.TriggerEvent(WorldEventType.ANIMAL_UNLOCKED, animalId);
	}

	/// <summary>
	/// Locks the animal with the specifc id
	/// </summary>
	/// <param name="animalId">Animal id.</param>
	public static void LockAnimal(string animalId)
	{
		string animalKey = "animals." + animalId;
		SetValue(animalKey, false);
	}

	/// <summary>
	/// Sets the favorite creature back to lion if the current social creature is not 
	/// this one and tiger is your favorite creature
	/// </summary>
	public static void DisableSocialAnimal()
	{
		if(!ServiceManager.SocialService.IsSocialConnected
		&& PlayerState.GetFavoriteCreature() == "animalTiger")
		{
			FavoriteCreature("animalLion");
		}
	}


	/// <summary>
	/// Check to see how far the player has completed so far.  
	/// if the current progress is lower, award earned Achievment.
	/// If parking was not done for whatever reason in the past version
	/// free unlock the animals now. Also give player 1 star for past levels that have none.
	/// </summary>
	public static void CheckServiceLevelProgress()
	{
		// VersionedProgress is raised first and pushed at once, so this only runs again after
		// MaxLevelCompleted passes it.
		int lastFinishedLevel = PlayerState.VersionedProgress;
		if(MaxLevelCompleted > lastFinishedLevel)
		{
			VersionedProgress = MaxLevelCompleted;

			// Check past levels for a star reward.
			for(int levelNum = lastFinishedLevel; levelNum < MaxLevelCompleted; levelNum++)
			{
				// Skip levels that have attempted before by checking for num of stars on that level.
				var stars = PlayerState.GetInt("levels." + levelNum.ToString() + ".stars");
				if(stars == 0)
				{
					// Give player 1 star - game will automatically reward coins (if threshold is met).
					PlayerState.SetValue("levels." + levelNum.ToString() + ".stars", 1);

				}
			}

			// Index 0 of WorldList is skipped.
			for(int i = 1; i < SafariConfig.instance.WorldList.Count; i++)
			{
				SafariData zoo = SafariConfig.instance.WorldList[i];
				// Worlds already passed have every stage, dialog and node quest completed and
				// their animals unlocked. The first world not passed gets a leaves grant and ends
				// the loop.
				if(MaxLevelCompleted > zoo.LastLevel)
				{
					foreach(SafariNodeData node in zoo.UnlockNodes)
					{
						string nodeId = node.UniqueID;

						foreach (SafariNodeStageData stage in node.Stages)
						{
                            CompleteParkStep(stage.StageId, true);
						}
	
						foreach(SafariDialog dialog in node.Dialogs)
						{
							CompleteParkStep(dialog.Id, true);

						}

						ForceCompleteAchievement(nodeId);
						UnlockAnimal(node.AnimalName);

						ServiceManager.Achievement.CollectAchievement(nodeId);
					}

					// Finish up by handling possible dialog left on stage gate.
					CompleteParkStep(zoo.GateUnlockStage.StageId, true);
				}
				else
				{
					// Give player some stars to get going in this zoo - which is usually the 1st.
					int starNum = MaxLevelCompleted - zoo.FirstLevel;
					var item = new LeavesCurrencyItem(starNum);
					AddGameBonus(item, "admin_customer_service");
					break;
				}
			}

		}
	}

	/// <summary>
	/// Determines whether the animal with the id has been unlocked
	/// </summary>
	/// <returns><c>true</c> if is animal unlocked the specified animalId; otherwise, <c>false</c>.</returns>
	/// <param name="animalId">Animal id.</param>
	public static bool IsAnimalUnlocked(string animalId)
	{
		bool isUnlocked = false;
		if(!string.IsNullOrEmpty(animalId))
		{
			string animalKey = "animals." + animalId;
			isUnlocked = GetBool(animalKey);
		}
		return isUnlocked;
	}
	#endregion

	#region New Safari Chest

	/// <summary>
	/// Flags a safari park chest as being collected, so that it's not available anymore.
	/// </summary>
	/// <param name="chestName">Name of the chest so we can record it as opened.</param>
	public static void ChestCollected(string chestName)
	{
		string chestKey = "safariChestCollected." + chestName;
		SetValue(chestKey, true);
	}
	
	/// <summary>
	/// Determines whether the named park chest has been collected
	/// in a previous play session
	/// </summary>
	public static bool HasChestBeenCollected(string chestName)
	{
		string chestKey = "safariChestCollected." + chestName;
		var created = PlayerState.HasValue(chestKey);
		
		return created;
	}

	/// <summary>
	/// Gets the timed chest ready.
	/// </summary>
	/// <returns><c>true</c>, if timed chest ready, <c>false</c> otherwise.</returns>
	public static bool GetTimedChestReady()
	{
		string chestKey = "timedChestReady";
		var ready = PlayerState.GetBool(chestKey);
		
		return ready;
	}
	
	/// <summary>
	/// Sets the timed chest ready.
	/// </summary>
	/// <param name="flag">If set to <c>true</c> flag.</param>
	public static void SetTimedChestReady(bool flag)
	{
		string chestKey = "timedChestReady";
		SetValue(chestKey, flag);
	}

	/// <summary>
	/// Gets the timestamp for when last timed chest was available.
	/// </summary>
	/// <returns>The timed chest timestamp.</returns>
	public static long GetTimedChestTimestamp()
	{
		string chestKey = "timedChest_ts";
		var timeStamp = PlayerState.GetLong(chestKey);
		
		return timeStamp;
	}

	/// <summary>
	/// Sets the timestamp for when last timed chest was available.
	/// </summary>
	/// <param name="timestamp">Timestamp.</param>
	public static void SetTimedChestTimestamp(long timestamp)
	{
		string chestKey = "timedChest_ts";
		SetValue(chestKey, timestamp);
	}


	/// <summary>
	/// Increments the count of the number of chests that have been collected this session.
	/// </summary>
	public static void IncrChestCount()
	{
		string chestKey = "chest_count";
		int chestCount = GetInt(chestKey);
		SetValue(chestKey, chestCount + 1);
	}
	
	/// <summary>
	/// Gets count of number of chests have been collected.
	/// </summary>
	/// <returns>Number of chests opened.</returns>
	public static int GetChestCount()
	{
		string chestKey = "chest_count";
		int chestCount = GetInt(chestKey);
		
		return chestCount;
	}

	public static void EarnedCardChest(ChestType tier, ChestSource source, int amount = 1)
	{

		// The tier name is appended without a separator.
		string chestKey = "animalCardChestCount" + tier;
		int chestCount = 0;
		if(HasValue(chestKey))
		{
			chestCount = GetInt(chestKey);
		}

		SetValue(chestKey, chestCount + amount);//++ the amount to add, default to 1, but allow for quest set amounts.
		ServiceManager.Analytics.GachaContainer(source,tier);

		// update lifetime cards
		if  (source== ChestSource.store && tier != ChestType.ChestLowTier)
		{
			IncrementInt("chests_lifetime." + tier + ".purchased");
		}
		else
		{
			IncrementInt("chests_lifetime." + tier + ".bonus");
		}
		
	}
	
	public static void OpenCardChest(ChestType tier)
	{
		string chestKey = "animalCardChestCount" + tier;
		int chestCount = 0;
		if(HasValue(chestKey))
		{
			chestCount = GetInt(chestKey);
		}

		// The held count never goes below 0, but the opened counters below still rise when none
		// was held.
		if(chestCount > 0)
		{
			SetValue(chestKey, chestCount - 1);
		}

		IncrChestCount();

		// update lifetime cards
		IncrementInt("chests_lifetime." + tier + ".opened");
	}

	public static bool HasCardChest(ChestType tier)
	{
		bool rVal = false;

		string chestKey = "animalCardChestCount" + tier;

		if(HasValue(chestKey))
		{
			if(GetInt(chestKey) > 0)
			{
				rVal = true;
			}
		}

		return rVal;
	}

	public static int GetCardChestCount(ChestType tier)
	{
		int rVal = 0;

		string chestKey = "animalCardChestCount" + tier;
		
		if(HasValue(chestKey))
		{
			rVal = GetInt(chestKey);
		}
		
		return rVal;
	}

	/// <summary>
	/// The card tutorial's steps as GetCardTutorialStep counts them: the story photo, the first rank-up, then
	/// following the footprints to a level chest (step 2); unlocking the card chests moves it on by one.
	/// </summary>
	public static class Tutorial
	{
		public const int FOLLOW_FOOTPRINTS = 2;
		public const int UNLOCKED_CARD_CHESTS = 1;
	}

	public static int GetCardTutorialStep()
	{
		int rVal = 0;
		
		string key = "CardTutorialStep";
		
		if(HasValue(key))
		{
			rVal = GetInt(key);
		}
		
		return rVal;
	}
	
	public static void ProgressCardTutorial(int byAmount = 1)
	{
		string key = "CardTutorialStep";
		
		int curVal = 0;
		
		if(HasValue(key))
		{
			curVal = GetInt(key);
		}

		// increment by amount
		SetValue(key, curVal + byAmount);
	}

	public static bool IsCardTutorialComplete()
	{
		bool rVal =  false;
		
		string key = "CardTutorialStep";
		
		if(HasValue(key))
		{
			// A missing key reads as incomplete whatever MaxCardTutorialStep is.
			rVal =  GetInt(key) >= GameConfig.instance.Gacha.MaxCardTutorialStep;
		}
		
		return rVal;
	}

	public static int GetAnimalBoosterTutorialStep()
	{
		int rVal = 0;
		
		string key = "AnimalBoosterTutorialStep";
		
		if(HasValue(key))
		{
			rVal = GetInt(key);
		}
		
		return rVal;
	}
	
	public static void ProgressAnimalBoosterTutorial(int byAmount = 1)
	{
		string key = "AnimalBoosterTutorialStep";
		
		int curVal = 0;
		
		if(HasValue(key))
		{
			curVal = GetInt(key);
		}

		// increment by amount
		SetValue(key, curVal + byAmount);
	}

	public static void IncrementPlayerOverallRank(int byAmount = 1)
	{
		if(byAmount > 0)
		{
			string key = "playerOverallRank";
		
			int curVal = 0;

			if(HasValue(key))
			{
				curVal = GetInt(key);
			}
		
			// increment by amount
			SetValue(key, curVal + byAmount);
		}
	}

	public static int GetPlayerOverallRank()
	{
		int rVal = 0;

		string key = "playerOverallRank";
		
		if(HasValue(key))
		{
			rVal = GetInt(key);
		}
		
		return rVal;
	}

	public static void SetStoriesSeen(string animalName, int storyNum)
	{
		string key = "storyRankSeen." + animalName;
		
		int storiesSeen = 0;
		if(HasValue(key))
		{
			storiesSeen = GetInt(key);
		}

		// only record stories not seen yet
		if(storyNum > storiesSeen)
		{
			SetValue(key, storyNum);
		}
	}

	public static int GetStoriesSeen(string animalName)
	{
		int rVal = 0;
		
		string key = "storyRankSeen." + animalName;
		
		if(HasValue(key))
		{
			rVal = GetInt(key);
		}
		
		return rVal;
	}

	public static void IncrementAnimalRank(string animalName, int cardCost = 0)
	{

		string key = "animalRank." + animalName;
		
		int curValue = 0;
		
		if(HasValue(key))
		{
			curValue = GetInt(key);
		}
		
		// The rank rises even when SpendAnimalCards spends nothing because fewer than cardCost
		// cards are held.
		if(curValue < AnimalConfig.instance.GetAnimalMaxRank(animalName))
		{
			// increment by amount
			SetValue(key, curValue + 1);	
			SpendAnimalCards(animalName, cardCost);			
			IncrementPlayerOverallRank();
			ServiceManager.Analytics.AnimalRankAchievement (animalName, rankNumber: curValue + 1);
			WorldEventManager.TriggerEvent(WorldEventType.ANIMAL_RANKED_UP, animalName);
		}
	}

	/// <summary>
	/// Gets the rank the player has for this animal.
	/// </summary>
	/// <returns>The animal rank.</returns>
	/// <param name="animalName">Animal name.</param>
	public static int GetAnimalRank(string animalName)
	{
		int rank = 0;

		if(!string.IsNullOrEmpty(animalName))
		{
			string key = "animalRank." + animalName;

			if(HasValue(key))
			{
				rank = GetInt(key);
			}
		}
		else
		{
			Log.Warning(typeof(PlayerState), "GetAnimalRank - animalName is null");
		}
		return rank;
	}

	/// <summary>
	/// Checks if an animal has enough card count to rank up
	/// </summary>
	/// <returns><c>true</c>, if animal can rank up was caned, <c>false</c> otherwise.</returns>
	/// <param name="animalName">Animal name.</param>
	public static bool CanAnimalRankUp(string animalName)
	{

		bool rVal = false;

		// Get rank
		int curRank = GetAnimalRank(animalName);

		// Get amount of cards
		int cards = GetAnimalCardCount(animalName);

		// Get threashold value from configure (indexed - meaning 0 indexed)
		int target = 0;

		// rank0 animals are locked, and getting to rank1 requires 1card - so can't be rank0
		if(curRank == 0 && IsAnimalUnlocked(animalName))
		{
			// This check has side effects: an unlocked animal still at rank 0 is raised to rank 1
			// here, with analytics and events, before the thresholds are read.
			IncrementAnimalRank(animalName);
			curRank = GetAnimalRank(animalName);
			// after doing this we should act as if we are at rank 1, and need to spend cards for it
		}


		if(curRank > 0 && GameConfig.instance.AnimalLevel.LevelThresholds != null 
		   && curRank <= GameConfig.instance.AnimalLevel.LevelThresholds.Length 
		   && curRank < AnimalConfig.instance.GetAnimalMaxRank(animalName))
		{
			// Thresholds are indexed by rank minus one, so rank 1 reads LevelThresholds[0]. At max
			// rank, or past the table, the target stays 0 and the result is false.
			target = GameConfig.instance.AnimalLevel.LevelThresholds[curRank - 1];
		}

		// Compare values to see if player has met the requirments
		if(target > 0)
		{
			if(cards >= target)
			{
				rVal = true;
			}
		}

		return rVal;
	}

	public static void IncrementAnimalCard(string animalName, int byAmount = 1)
	{
		string key = "animalCards." + animalName;

		int curAnimalCards = 0;
		
		if(HasValue(key))
		{
			curAnimalCards = GetInt(key);
		}
		
		// increment by amount
		SetValue(key, curAnimalCards + byAmount);

		// update lifetime cards
		IncrementInt("animals_lifetime." + animalName + ".tokens_earned", byAmount);
		WorldEventManager.TriggerEvent(WorldEventType.ANIMAL_TOKEN_COLLECTED, animalName);
	}
	
	public static int GetAnimalCardCount(string animalName)
	{
		int curAnimalCards = 0;

		string key = "animalCards." + animalName;
		
		if(HasValue(key))
		{
			curAnimalCards = GetInt(key);
		}
		
		return curAnimalCards;
	}

	/// <summary>
	/// Subtract player's animal card count by a certain amount.
	/// Nothing is spent if the player holds fewer cards than the amount.
	/// </summary>
	/// <param name="animalName">Animal name.</param>
	/// <param name="byAmount">By amount.</param>
	public static void SpendAnimalCards(string animalName, int byAmount)
	{
		if(byAmount > 0)
		{

			int curAnimalCards = 0;
			
			string key = "animalCards." + animalName;
			
			if(HasValue(key))
			{
				curAnimalCards = GetInt(key);
			}

			// Give a last minute catch for any cards that we're not checked before this.
			if(curAnimalCards >= byAmount)
			{
				// decrement by amount
				SetValue(key, curAnimalCards - byAmount);

				// update lifetime cards
				IncrementInt("animals_lifetime." + animalName + ".tokens_spent", byAmount);			
			}
		}
	}
	#endregion

	/// <summary>
	/// Determines whether the player's name has been set in game
	/// </summary>
	/// <returns><c>true</c> if is players name set; otherwise, <c>false</c>.</returns>
	public static bool IsPlayersNameSet()
	{
		bool nameSet = false;

		string playerNameKey = "playerUserName";

		if(HasValue(playerNameKey))
		{
			nameSet = true;
		}

		return nameSet;
	}
	
	/// <summary>
	/// Sets custom player name.
	/// </summary>
	/// <param name="userName">New name.</param>
	public static void SetPlayerName(string userName)
	{
		string playerNameKey = "playerUserName";
		if ( onChangeSetValue( playerNameKey, userName ) )
		{
			WorldEventManager.TriggerEvent( WorldEventType.PLAYER_NAME_CHANGED );
		}
	}

	/// <summary>
	/// Gets the player's custom name
	/// </summary>
	/// <returns>The player name.</returns>
	public static string GetPlayerName()
	{
		string name = string.Empty;

		string playerNameKey = "playerUserName";

		if(HasValue(playerNameKey))
		{
			name = GetString(playerNameKey);
		}
		
		return name;
	}

	/// <summary>
	/// Gets the favorite creature.
	/// </summary>
	/// <returns>The favorite creature.</returns>
	public static string GetFavoriteCreature()
	{
        string favCreatureKey = "favoriteCreature";
        return GetString(favCreatureKey);
	}

	/// <summary>
	/// Returns true if the given attribution event has been fired already.
	/// </summary>
	/// <param name="attributionEventType"></param>
	/// <returns></returns>
	public static bool HasFiredAttributionEvent(AttributionEventType attributionEventType)
	{
		string attributionKey = "player_attribution_event_fired." + AttributionEventTypeUtil.GetNameString(attributionEventType);
		return GetBool(attributionKey);
	}

	/// <summary>
	/// Flags an attribution event as having been fired.
	/// </summary>
	/// <param name="attributionEventType"></param>
	public static void FlagAttributionEventAsFired(AttributionEventType attributionEventType)
	{
		string attributionKey = "player_attribution_event_fired." + AttributionEventTypeUtil.GetNameString(attributionEventType);
		SetValue(attributionKey, true);
	}

	#region Win Streaks
	public static bool IsWinStreakGameInProgress
	{
		get
		{
			return GetBool("streak_pending");
		}
		set
		{
			SetValue("streak_pending", value);
		}
	}

	public static int GetWinStreak()
	{
		return GetInt("streak_count");
	}

	public static void IncrementWinStreak(int amount = 1)
	{
		IncrementInt("streak_count", amount);
	}

	public static void SetWinStreak(int amount)
	{
		SetValue("streak_count", amount);
	}
	#endregion
	#region Type-specific Getters

	/// <summary>
	/// Gets a DateTime value.
	/// </summary>
	/// <returns>The value if one exists, DateTime.MinValue otherwise.</returns>
	/// <param name="key">Key.</param>
	public static DateTime GetTime(string key)
	{
		DateTime val = DateTime.MinValue;

		if (HasValue(key))
		{
			// On a failed parse TryParse sets the result to DateTime.MinValue, so bad data reads
			// like missing data.
			DateTime.TryParse(GetString(key), out val);
		}

		return val;
	}

	/// <summary>
	/// Gets an int value.
	/// </summary>
	/// <returns>The int.</returns>
	/// <param name="key">Key.</param>
	public static int GetInt(string key)
	{
		int val = 0;

		if (HasValue(key))
		{
			object obj = GetValue(key);
			
			try {
				
				// Accepts any convertible stored type. A double rounds to the nearest even
				// integer, and a failed conversion logs and yields 0.
				val = Convert.ToInt32(obj);
				
			} catch (Exception e) {
				Log.Warning(typeof(PlayerState), e.Message);
			}
		}
		return val;
	}

	/// <summary>
	/// Gets a long value.
	/// </summary>
	/// <returns>The long.</returns>
	/// <param name="key">Key.</param>
	public static long GetLong(string key)
	{
		long val = 0;

		if (HasValue(key))
		{
			object obj = GetValue(key);

			try {
				
				// Same rules as GetInt: a missing or unconvertible value yields 0.
				val = Convert.ToInt64(obj);
				
			} catch (Exception e) {
				Log.Warning(typeof(PlayerState), e.Message);
			}
		}

		return val;
	}

	/// <summary>
	/// Gets the string value.
	/// </summary>
	/// <returns>The string.</returns>
	/// <param name="key">Key.</param>
	public static string GetString(string key)
	{
		string val = string.Empty;
		
		if (HasValue(key))
		{
			object obj = GetValue(key);

			// A stored value that is not a string reads as empty.
			if (obj is string){
				val = (string)obj;
			}
		}

		return val;
	}

	/// <summary>
	/// Gets a boolean value, false if none exists.
	/// </summary>
	/// <returns>The bool.</returns>
	/// <param name="key">Key.</param>
	public static bool GetBool(string key)
	{
		var val = false;
		var obj = GetValue(key);

		// Only a stored bool counts. A string "true" or a number reads as false.
		if (obj != null && obj is bool)
		{
			val = (bool)obj;
		}

		return val;
	}

	/// <summary>
	/// Determines if a value exists or not.
	/// </summary>
	/// <returns><c>true</c> if this instance has value the specified key; otherwise, <c>false</c>.</returns>
	/// <param name="key">Key.</param>
	public static bool HasValue(string key)
	{
		var val = false;

		// Code might get data before M3AClient gets data
		if (ServiceManager.M3AClient.State != null)
		{
			// Before the client has state, every key reads as absent.
			val = Data.Has(ServiceManager.M3AClient.State, key);
		}

		return val;
	}

	/// <summary>
	/// Gets the value of a value by key.
	/// </summary>
	/// <returns>The value.</returns>
	/// <param name="key">Key.</param>
	public static object GetValue(string key)
	{
		object val = null;
		
		// Code might get data before M3AClient gets data
		if (ServiceManager.M3AClient.State != null && Data.Has(ServiceManager.M3AClient.State, key))
		{
			val = Data.Get<object>(ServiceManager.M3AClient.State, key);
		}

		return val;
	}

	/// <summary>
	/// Increment an int in place (by 1 if amount not specified).
	/// </summary>
	/// <param name="key">Key.</param>
	public static void IncrementInt(string key, int amount = 1)
	{
		int val = GetInt(key);
		val += amount;
		SetValue(key, val);
	}

	public static void SetValue(string key, object value)
	{
		onChangeSetValue(key, value);
	}

	public static void SetValueNow(string key, object value)
	{
		onChangeSetValue(key, value, true);
	}

	/// <summary>
	/// Remove the value specified by key from player state.
	/// </summary>
	/// <param name="key">Key.</param>
	public static bool Remove(string key)
	{
		bool changed = false;

		if (ServiceManager.M3AClient.State != null)
		{
			var currentValue = Data.Opt<object>(ServiceManager.M3AClient.State, key, null);

			if (currentValue != null)
			{
				Data.Del(ServiceManager.M3AClient.State, key);
				UpdateServer();
			}
		}

		return changed;
	}

	/// <summary>
	/// Sets the value of the key if the current state does not match the passed in value.
	/// The server state is updated immediately for specified keys of importance.
	/// </summary>
	/// <param name="key">Key.</param>
	/// <param name="value">Value.</param>
	/// <param name="updateServer">True to cause this state change to be forced to the server.</param>
	private static bool onChangeSetValue(string key, object value, bool updateServer = false)
	{
		bool changed = false;

		// While the client state is still null, writes are dropped and report no change, and every
		// getter returns its default.
		if (ServiceManager.M3AClient.State != null)
		{
			// A null value counts as a change only when something non-null is stored, and then
			// null is written in its place.
			if (value == null)
			{
				changed = (Data.Opt<object>(ServiceManager.M3AClient.State, key, null)) != null;
			}
			else
			{
				// Compares by value.Equals against the boxed stored value, so a boxed int and a
				// boxed long holding the same number are not equal and the write goes through.
				changed = !value.Equals(Data.Opt<object>(ServiceManager.M3AClient.State, key, null));
			}

			if (changed)
			{
				// The local state is updated first. The server push is either immediate or
				// deferred to CheckServerUpdate through the pending flag.
				Data.Set<object>(ServiceManager.M3AClient.State, key, value);

				if (updateServer)
				{
					UpdateServer();
				}
				else
				{
					_serverUpdateRequest = true;
				}

			}
		}

		return changed;
	}

	#endregion

	#region Events
	public static bool HasEventScore(string eventId)
	{
		// The key is the event id with "Score" appended and no separator.
		string key = eventId + "Score";
		return HasValue(key);
	}

	public static void SetEventScore(string eventId, int score)
	{
		string key = eventId + "Score";
		// Event scores are pushed to the server at once rather than waiting for the throttle.
		SetValueNow(key, score);
	}

	public static void RemoveEventScore(string eventId)
	{
		string key = eventId + "Score";
		Remove(key);
	}

	public static int GetEventScore(string eventId)
	{
		string key = eventId + "Score";
		int val = GetInt(key);
		return val;
	}
	#endregion

	public static int GetUnlockedAnimalCount()
	{
		var rVal = 0;

		if(HasValue("animals"))
		{
			// Counts every entry under "animals", including ones LockAnimal set to false.
			rVal = Data.As(GetValue("animals")).Count;
		}

		return rVal;
	}


	public static long GetTimer(string id)
	{
		long rVal = 0;

		var key = "timer." + id;

		if(HasValue(key))
		{
			// The stored value must be a boxed long for this unbox. Unlike GetLong, an int or
			// double here throws.
			rVal = (long) GetValue(key);
		}

		return rVal;
	}

	public static void SetTimer(string id)
	{
		long seconds = Util.GetUTCSeconds();
		SetValue("timer." + id, seconds);

		// The timestamp is stored even when the clock is not valid; that case is only logged.
		if (!ServiceManager.M3AClient.IsClockValid)
		{
			ServiceManager.M3AClient.LogCheater("Potential cheater: SetTimer called when clock is not valid. {0} {1}",
				id, seconds.ToString());
		}
	}

	private static void forwardStateChange()
	{
		// Every client state change fires these events, rechecks ids and requests a reload, in
		// that order.
		WorldEventManager.TriggerEvent(WorldEventType.WORLD_STATE_CHANGED);
		_playerStateChanged.Invoke();
		checkClientIds();
		GameManager.RequestReload();
	}

	#region Star Chest

	public static List<RedeemableItem> GenerateStarChestRewards(int cost)
	{
		var rewards = new List<RedeemableItem>();
		var starChestsCollected = GetInt("starChestsCollected");
		var starChest = GameConfig.instance.StarChest;

		// The branch is chosen from the count read before this call increments it, so FirstRewards
		// apply only while the count is 0.
		if (starChestsCollected == 0 && starChest.FirstRewards != null && starChest.FirstRewards.Count > 0)
		{
			rewards = RedeemableItem.Create(starChest.FirstRewards);
		}
		else
		{
			// Random.Range with int arguments excludes the maximum, so the +1 makes
			// CurrencyRewardAmountMax reachable. For example, a minimum of 5 and a maximum of 10
			// give 5 to 10.
			var currencyAmount = UnityEngine.Random.Range(starChest.CurrencyRewardAmountMin, starChest.CurrencyRewardAmountMax + 1);
			if (currencyAmount > 0)
			{
				var hardCurrencyItem = RedeemableItem.Create(ResourceType.HardCurrency.ToString(), currencyAmount);
				rewards.Add(hardCurrencyItem);
			}

			if (GameConfig.instance.StarChest.NumLives > 0)
			{
				var livesItem = RedeemableItem.Create("lives", starChest.NumLives);
				rewards.Add(livesItem);
			}

			for(int i = 0; i < starChest.NumberOfRewards; ++i)
			{
				var item = RedeemableItem.Create(starChest.PossibleRewards.Pick());
				if (item != null) rewards.Add(item);
			}
		}

		// Deduct the starChest cost
		UpdateStarCurrency(-cost);

		//award the given items to player
		AddGameBonus(rewards, "StarChest");
		
		// Update the number of starChests this player has collected
		SetValue("starChestsCollected", starChestsCollected + 1);

		return rewards;
	}
	#endregion Star Chest

	#region Currency Handling
	/// <summary>
	/// Add the given amount of the soft currency (leaves) to the player's balance.
	/// </summary>
	/// <param name="amountToAdd"></param>
	public static void AddLeaves(int amountToAdd)
	{
		// Lifetime leaves rise with every grant, paid or not, and never fall on spending.
		if (amountToAdd > 0)
		{
			IncrementInt("inventory.leaves", amountToAdd);
			IncrementInt("lifetime_soft_currency", amountToAdd); // For lifetime leaves earned (purchased or not)
			WorldEventManager.TriggerEvent(WorldEventType.LEAVES_CHANGED);
		}
		else
		{
			Log.Warning(typeof(PlayerState), "Cannot add a 0 or negative balance!");
		}
	}

	/// <summary>
	/// Add the given amount of hard currency to the player's balance.
	/// </summary>
	/// <param name="amountToAdd"></param>
	public static void AddHardCurrency(int amountToAdd, bool isPurchased)
	{
		if (amountToAdd > 0)
		{
			int curr = LANVANIA.Currency.HardCurrency.Get(isPurchased);
			LANVANIA.Currency.HardCurrency.Set(purchased: isPurchased, value: curr + amountToAdd);
			// Purchased and free coins are kept in separate balances. IsPayer reads the lifetime
			// paid counter raised here.
			if (isPurchased)
			{
				// increment lifetime paid coins gained
				IncrementInt("lifetime_paid_hard_currency", amountToAdd);
			}
			else
			{
				// increment lifetime bonus coins gained
				IncrementInt("lifetime_bonus_hard_currency", amountToAdd);	
			}
			WorldEventManager.TriggerEvent(WorldEventType.HARD_CURRENCY_CHANGED);
		}
		else
		{
			Log.Warning(typeof(PlayerState), "Cannot add a 0 or negative balance!");
		}
	}

	
	/// <summary>
	/// Consume the given amount of hc.
	/// </summary>
	/// <param name="amount">Amount.</param>
	private static void consumeHardCurrency(int amount)
	{
		var purchasedBalance = LANVANIA.Currency.HardCurrency.Get(purchased: true);
		var freeBalance = LANVANIA.Currency.HardCurrency.Get(purchased: false);

		// The total of both balances is checked before the sign of the amount. Both refusal paths
		// still fire HARD_CURRENCY_CHANGED at the end.
		if (purchasedBalance + freeBalance - amount < 0)
		{
			Log.Warning(typeof(PlayerState), "Cannot consume more resource than you have.");
		}
		else if (amount <= 0)
		{
			Log.Warning(typeof(PlayerState), "Trying to consume a non-positive number of resource, ignored.");
		}
		else
		{

			// Purchased coins are consumed first, and whatever remainder that call returns is then
			// taken from the free balance. A non-zero free remainder is reported below as a leak.
			int purchasedRemainder = LANVANIA.Currency.HardCurrency.Consume(purchased: true, amount: amount);
			int freeRemainder = LANVANIA.Currency.HardCurrency.Consume(purchased: false, amount: purchasedRemainder);

			// Analytics
			ServiceManager.AuditLogger.AuditConsume(purchasedBalance, amount, freeBalance, purchasedRemainder);
			IncrementInt("lifetime_used_hard_currency", amount); // log amount of used hc

			if (freeRemainder != 0)
			{
				Log.Warning(typeof(PlayerState), string.Format("Currency leak! Consumed {0} {1}.  Remainder({2})", amount, ResourceType.HardCurrency, freeRemainder));
				ServiceManager.AuditLogger.AuditCurrencyLeak(amount, freeRemainder);
				ServiceManager.Analytics.AppError("currency_leak", "freeRemainder = " + freeRemainder);
			}
		}
		WorldEventManager.TriggerEvent(WorldEventType.HARD_CURRENCY_CHANGED);
	}

	/// <summary>
	/// Consume the given amount of soft currency (leaves).
	/// </summary>
	/// <param name="amount">Amount.</param>
	private static void consumeLeaves(int amount)
	{
		var leavesKey = "inventory.leaves";
		int leaves = GetInt(leavesKey);
		
		// As with hard currency, the event fires even when the consume is refused.
		if (leaves - amount < 0)
		{
			Log.Warning(typeof(PlayerState), "Cannot consume more resource than you have.");
		}
		else if (amount <= 0)
		{
			Log.Warning(typeof(PlayerState), "Trying to consume a non-positive number of resource, ignored.");
		}
		else
		{
			SetValue(leavesKey, leaves - amount);
			
			IncrementInt("lifetime_used_soft_currency", amount); // log amount of used leaves
		}
		
		WorldEventManager.TriggerEvent(WorldEventType.LEAVES_CHANGED);
	}



	private static void addGameBonusInternal(RedeemableItem item, string addReason, bool isPurchased=false)
	{
		if(item != null)
		{
			// Audit and leaf item balance logic
			if ( item.Type == ResourceType.HardCurrency.ToString() )
			{
				// For auditing: get snapshot of balance before addition
				var prevHardCurrencyBalance = GetHardCurrency();
				
				addItemInternal(item, isPurchased);
				
				// For auditing: get snapshot of balance after addition
				var postHardCurrencyBalance = GetHardCurrency();
				
				// Grants with the reason "DEVELOPER" are redeemed but not audited.
				if(shouldLogReason(addReason))
				{	
					ServiceManager.AuditLogger.AuditEarnedCurrency(prevHardCurrencyBalance, item.Amount, postHardCurrencyBalance, addReason);
				}
			}
			else // if leaf/coin, handle normally
			{
				addItemInternal(item, isPurchased);
			}

			// log individual lifetime earned boosters
			if ( item is BoosterItem )
			{
				IncrementInt ( "boosters_lifetime." + item.Type.ToLower() + ".bonus", item.Amount );
			}
		}
	}
	

	private static void addGiftInternal(RedeemableItem itemToGift, string senderId, string reason, bool isRepayment = false)
	{
		if (itemToGift != null)
		{
			if (itemToGift.Type == ResourceType.HardCurrency.ToString())
			{
				int prevBalance = GetHardCurrency();
				
				addItemInternal(itemToGift, false);
				
				int postBalance = GetHardCurrency();
				
				ServiceManager.AuditLogger.AuditEarnedCurrency(prevBalance, itemToGift.Amount, postBalance, reason);
				if (isRepayment)
				{
					//If this was a repayment gift (i.e. a compensation gift that said "you should have gotten x reward for yesterday"
					//then we don't want to log a false first time paid currency gift, so log the repayment differently
					ServiceManager.Analytics.SocialReceiveGift(senderId: senderId, itemId: "delayed_paid_coins", amount: itemToGift.Amount);
				}
				else
				{
					ServiceManager.Analytics.SocialReceiveGift(senderId: senderId, itemId: itemToGift.Type, amount: itemToGift.Amount);
				}
				ServiceManager.AuditLogger.AuditGiftFulfilled(itemToGift.Type, senderId ,prevBalance, postBalance);
				
				
			}
			else
			{
				addItemInternal(itemToGift, false);
				ServiceManager.Analytics.SocialReceiveGift(senderId, itemToGift.Type, itemToGift.Amount);
			}
		}
	}

	private static void logGameBonus(List<RedeemableItem> items, string bundleId)
	{
		int amount = 0;
		if (items != null)
		{
			foreach (RedeemableItem item in items)
			{
				// Hard currency across the bundle is summed into one event, while every other item
				// is logged one by one.
				if(item is HardCurrencyItem)
				{
					amount += item.Amount;
				}
				else if(item is LeavesCurrencyItem)
				{
					ServiceManager.Analytics.GameBonusWithoutCurrency (bundleId: bundleId, itemId: ResourceType.Leaves.ToString(), itemAmount: item.Amount);
				}
				else
				{
					ServiceManager.Analytics.GameBonusWithoutCurrency (bundleId: bundleId, itemId: item.Type, itemAmount: item.Amount);
				}
			}
			if(amount > 0)
			{
				ServiceManager.Analytics.GameBonusWithCurrency (addReason: bundleId, currency: ResourceType.HardCurrency, amount: amount);
			}
		}
	}

	/// <summary>
	/// Splits the hard currency cost over the items for analytics: each item after the first
	/// costs 1 while cost remains, and the first item takes the rest.
	/// </summary>
	/// <param name="items"></param>
	/// <param name="hardCurrencyCost"></param>
	/// <returns></returns>
	private static List<int> getAnalyticsCosts(List<RedeemableItem> items, int hardCurrencyCost)
	{
		var costPerItem = new List<int>();
		if (items != null)
		{
			if(hardCurrencyCost > 0 && items.Count > hardCurrencyCost)
			{
				Log.Warning(typeof(PlayerState), "An exchange bundle needs to have less items than the cost, one or more items will be categorized as gifts!! " );
			}
			// An empty list returns an empty list, so the count check in Exchange still holds when
			// nothing is awarded.
			if(items.Count == 0)
			{
				Log.Warning(typeof(PlayerState), "An exchange shouldn't have 0 items! " );
				return costPerItem;
			}

			int remainingCost = hardCurrencyCost;
			// The parts always sum to the cost when the cost is not negative. The first item takes
			// the cost minus one per other item, and each later item takes 1 while any cost
			// remains. For example, a cost of 10 over 3 items gives 8, 1, 1, and a cost of 2 over
			// 4 items gives 0, 1, 1, 0.
			int firstItemCost =  remainingCost - (items.Count - 1);
			bool isFirstItem = true;
			for (int i = 0; i < items.Count; i ++)
			{
				int cost;
				if(isFirstItem)
				{
					cost = Mathf.Max(0, firstItemCost);
					isFirstItem = false;
				}
				else
				{
					if(remainingCost > 0)
					{
						cost = 1;
					}
					else
					{
						cost = 0;
					}
				}
				remainingCost -= cost;
				costPerItem.Add(cost);
			}
		}
		return costPerItem;
	}

	private static void logPurchase(List<RedeemableItem> purchasedItems, string sku, string receipt, string transactionId, string transactionDetails, string localizedPrice)
	{
		int hcDonation = 0;
		foreach(RedeemableItem item in purchasedItems)
		{
			if(item != null)
			{
				if(item is PiggyBankItem)
				{
					// The piggy bank contributes the amount last redeemed, not the item's own
					// amount.
					hcDonation += PiggyBankManager.LastRedeemedAmount;
				}
				else if(item.Type == ResourceType.HardCurrency.ToString())
				{
					hcDonation += item.Amount;
				}
			}
		}

		ServiceManager.Analytics.GameStoreBuy (
			itemSku: sku, 
			hardCurrencyAmount: hcDonation, 
			receipt: receipt ?? string.Empty, 
			transactionId: transactionId ?? string.Empty, 
			transactionDetails: transactionDetails ?? string.Empty, 
			localizedPrice: localizedPrice ?? string.Empty,
			purchasedItems: purchasedItems
		);	
		ServiceManager.AttributionService.ReportPurchase ();
	}

	private static void addItemInternal(RedeemableItem item, bool isPurchased)
	{
		// Items with an amount of zero or less are skipped without a warning.
		if (item != null && item.Amount > 0) 
		{
			item.Redeem(isPurchased);
		}
	}

	private static bool shouldLogReason(string reason)
	{	
		bool logReason = false;
	
		if(reason != "DEVELOPER")
		{
			logReason = true;
		}
		return logReason;
	
	}
	#endregion

	#region Piggy Bank
	private static void paid()
	{
		// Stores the time of the latest purchase, overwriting any earlier one.
		SetValue("hasPaid", Util.GetUTCSeconds());
	}
	#endregion

	#region Secret Sales
	public static void SetHighestBundlePurchased(int bundleNumber)
	{
		var highestKey = "highestBundlePurchased";
		int currentVal = GetHighestBundlePurchased();

		// The stored value never decreases, and the getter reports at least 1.
		currentVal = Mathf.Max(bundleNumber, currentVal);
		SetValue(highestKey, currentVal);
	}

	public static int GetHighestBundlePurchased()
	{
		var highestKey = "highestBundlePurchased";
		return Mathf.Max(1, GetInt(highestKey));
	}

	#endregion Secret Sales
	#region quests
	public static void ForceCompleteAchievement(string id)
	{
		string achieveEntryKey = "quests." + id + ".state";
		SetValue(achieveEntryKey, (int)AchievementState.RewardsGranted);
	}

	public static void ForceIncompleteAchievement(string id, AchievementState state = AchievementState.Available)
	{
		string achieveEntryKey = "quests." + id + ".state";
		SetValue(achieveEntryKey, (int)state);
	}

	#endregion quests
	#region AppRater
	/// <summary>
	/// Sees if first time App Rater menu is ever shown
	/// </summary>
	/// <returns><c>true</c>, if seen app rater was set, <c>false</c> otherwise.</returns>
	public static bool HasSeenAppRater()
	{
		var seenPop = GetBool("AppRaterMenu");
		return seenPop;
	}
	
	/// <summary>
	/// Sets the seen app rater value.
	/// </summary>
	public static void SetSeenAppRater()
	{
		SetValue("AppRaterMenu", true);
	}
	#endregion

	/// <summary>
	/// Gets the localized name for current favorite animal
	/// </summary>
	/// <returns>The favorite creature localized.</returns>
	public static string GetFavoriteCreatureLocalized()
	{
		string localized = null;
		
		string key = PlayerState.GetFavoriteCreature();
		if(!string.IsNullOrEmpty(key))
		{
			AnimalData animalFaveData = AnimalConfig.instance.GetAnimal(key);
			if(animalFaveData != null)
			{
				localized = Localizer.Key(animalFaveData.NameLocalizerKey);
			}
		}
		if(localized == null)
		{
            // Used when no favorite is set or its animal data is not found.
            localized = Localizer.Key("animal_default_notify_name");
		}
        return localized;
	}

    public static void UpdateServer()
    {
        ServiceManager.M3AClient.UpdateServer();

		// Any push, immediate or not, restarts the throttle and clears the pending flag, because
		// it sends the whole state.
		_lastServerUpdate = Time.realtimeSinceStartup;
		_serverUpdateRequest = false;
    }

	public static void CheckServerUpdate()
	{
		// Throttles deferred writes. For example, after a push at 10.0 s with a 6 s frequency, a
		// pending change is sent on the first check after 16.0 s.
		if (_serverUpdateRequest && _lastServerUpdate < Time.realtimeSinceStartup - _serverUpdateFrequency)
		{
			UpdateServer();
		}
	}

	/// <summary>
	/// Return true if the locally tracked economy multiplier doesn't match what is currently on the server
	/// </summary>
	/// <returns></returns>
	public static bool EconomyMismatch()
	{
		bool match = true;
		if(HasValue("econ.multiplier"))
		{
			float playerMultiplier = Data.Opt<float>(ServiceManager.M3AClient.State, "econ.multiplier", 1.0f);
			// A difference under 0.01 counts as a match, and a player with no stored multiplier
			// never mismatches.
			match = ( Math.Abs(GameConfig.instance.Economy.Multiplier-playerMultiplier) < .01f); 
		}
		return !match;
	}

	/// <summary>
	/// Return the given value adjusted from the player's economy multiplier to the current one.
	/// </summary>
	/// <param name="value"></param>
	/// <returns></returns>
	public static int RecalculateInflation(int value)
	{
		float playerMultiplier = Data.Opt<float>(ServiceManager.M3AClient.State, "econ.multiplier", 1.0f);
		// The ratio is current over stored, with the stored value defaulting to 1.0. For example,
		// a stored 1.0, a current 1.5 and a value of 7 give 10.5, rounded up to 11.
		float adjustmentMultiplier = GameConfig.instance.Economy.Multiplier / playerMultiplier;

		int result = value;

		try {
			result = Mathf.CeilToInt(adjustmentMultiplier * value);
		} catch (OverflowException ) {
			result = int.MaxValue;
		}

		return result;
	}

	private static float _serverUpdateFrequency = 1f;
	private const float _normalUpdateFrequency = 1f;
	private const float _slowUpdateFrequency = 6f;

	private static bool _serverUpdateRequest = false;
	private static float _lastServerUpdate = 0f;

	private static void checkClientIds()
	{
		if(!string.IsNullOrEmpty(ServiceManager.M3AClient.ClientId))
		{
			// Force clear of shared IDs when we see that the client device id has changed.
			string ids = GetString("sharedIds");
			// The trailing colon is part of the match so each entry ends where an id ends.
			if (!ids.Contains(ServiceManager.M3AClient.ClientId + ":"))
			{
				ids = ids + ServiceManager.M3AClient.ClientId + ":";
				SetValue("sharedIds", ids);

				// The list is colon-terminated, so splitting leaves one empty trailing part. For
				// example, "a:b:" splits into 3 parts and counts 2 devices.
				int deviceCount = ids.Split(new Char[] { ':' }).Length - 1;
				ServiceManager.M3AClient.SetIdentifier(ClientRecordType.deviceCount, deviceCount.ToString());
			}
		}
	}
}
