/*
 * Tests the map's HUD menus and the services they use, mostly without a game session. The
 * constructor relaunches with services and sets up the managers, the menus and a fresh ActionFSM.
 * Each test then pushes a state or a menu, drives it with EngineHost.Tap by object name and
 * RunFrames so that animations and coroutines advance, and asserts on PlayerState, DeviceState or
 * the text of a menu. The two map-chest tests drive a full session started from a saved state
 * instead.
 */
namespace Game.Tests
{
	// Inside the namespace, so Xunit's Assert wins over the game's own global Assert.
	using UnityEngine;
	using UnityEngine.UI;
	using Xunit;

	/// <summary>
	/// The map's HUD and what it opens: lives, balances, the store, the piggy bank, chests, settings, the calendar
	/// and win streaks, through the game's menus and services as the launch starts them.
	/// </summary>
	public class HudTests
	{
		/// <summary>
		/// xUnit builds a new instance for each test, so this setup runs before every test, and the
		/// ActionFSM created here is the stack that each test pushes onto.
		/// </summary>
		public HudTests()
		{
			Launch.WithServices();
			// A bundle load left running by an earlier test's menu ends with that test.
			LANVANIA.AssetManager.WebBundleRequest.WWWCount = 0;
			new GameObject("DeviceManager").AddComponent<DeviceManager>();
			new GameObject("GameResources").AddComponent<GameResourceManager>();
			new GameObject("ParticleManager").AddComponent<ParticleManager>();
			MenuManager.Init();
			GameManager.ActionFSM = FSMManager.CreateFSM();
		}

		[Fact]
		public void StoreListsTheShopProductsAndTheBillingRefusesPayment()
		{
			// The purchase service is initialised and given two frames before the store opens; the
			// store's items are then counted against the configured standard layout.
			ServiceManager.PurchaseService.Init();
			EngineHost.RunFrames(2);
			int coins = PlayerState.GetHardCurrency();

			GameManager.ActionFSM.PushState(new ActionStoreMenu("OutOfMovesMenu", GameStateGroup.WORLD));
			EngineHost.RunFrames(2);
			GameObject store = MenuManager.GetMenu("StoreMenu");
			Assert.Equal(GameConfig.instance.Product.StandardLayoutItems.Length, store.GetComponentsInChildren<StoreItemController>().Length);

			// The balance taken before the purchase is unchanged, no waiting menu remains, and the
			// warning carries the cancelled message.
			Assert.True(EngineHost.Tap("BuyButton"));
			EngineHost.RunFrames(30);
			Assert.Equal(coins, PlayerState.GetHardCurrency());
			Assert.Null(MenuManager.GetMenu("WaitingMenu"));
			Assert.Equal(Localizer.Key("popup_purchase_cancelled_desc"), MenuManager.GetMenu("WarningPopup").GetComponent<WarningController>().MessageLabel.Label.text);
		}

		[Fact]
		public void OutOfLivesGetLivesSpendsCoinsForAFullRefillAndGoesOn()
		{
			// The test grants exactly the exchange's cost, so the balance ending at 0 shows the
			// whole cost was spent once for the refill.
			InventoryExchange exchange = GameConfig.instance.AddLivesExchange;
			PlayerState.AddHardCurrency(exchange.Cost, false);
			DeviceState.SetLives(0);
			bool refilled = false;

			GameManager.ActionFSM.PushState(new ActionOutOfLivesMenu(() => refilled = true), true);
			Assert.True(EngineHost.Tap("GetLivesButton"));
			EngineHost.RunFrames(30);
			Assert.True(refilled);
			Assert.Equal(GameConfig.instance.DEFAULT_LIVES_COUNT, DeviceState.GetLives());
			Assert.Equal(0, PlayerState.GetHardCurrency());
			Assert.Null(MenuManager.GetMenu("OutOfLivesMenuNew"));
		}

		[Fact]
		public void CalendarGivesOneDaysRewardADay()
		{
			// The hard currency asserted below equals the first day's first reward, so the balance
			// counts from zero here.
			CalendarDayReward first = GameConfig.instance.Events.Calendar[0];
			GameManager.ActionFSM.PushState(new ActionCalendarRewardsMenu(), true);
			Assert.True(EngineHost.Tap("CollectButton"));
			EngineHost.RunFrames(100);
			Assert.Equal(first.Rewards[0].Count, PlayerState.GetHardCurrency());
			Assert.True(EngineHost.Tap("TapButton"));
			EngineHost.RunFrames(30);
			Assert.Null(MenuManager.GetMenu("CalendarMenu"));

			// Collected today: the calendar doesn't open again until tomorrow.
			GameManager.ActionFSM.PushState(new ActionCalendarRewardsMenu(), true);
			Assert.Null(MenuManager.GetMenu("CalendarMenu"));
			// A second push opens no calendar, and the next reward index has moved from 0 to 1.
			Assert.Equal(1, CalendarDayReward.NextIndex);
		}

		[Fact]
		public void PiggyBankFillsWithStarsAfterAWinAndItsPurchaseIsRefused()
		{
			// One level past the minimum, so the piggy bank is active.
			PlayerState.MaxLevelCompleted = GameConfig.instance.PiggyBank.MinLevelCompleted + 1;
			Assert.True(PiggyBankManager.IsActive(true));
			int start = PiggyBankManager.GetCoins();
			GameManager.PostGameInfo = new PostGameInfo { level = 3, wonGame = true, showPost = true, stars = 3, newStars = 3 };

			GameManager.ActionFSM.PushState(new ActionPostPiggyBankMenu(), true);
			EngineHost.RunFrames(30);
			Assert.NotNull(MenuManager.GetMenu("PostPiggyBankMenu"));
			EngineHost.RunFrames(150);
			Assert.Null(MenuManager.GetMenu("PostPiggyBankMenu"));
			// The menu is open after 30 frames and gone by 180; the bank has gained
			// GetCoinsForStars for the win's 3 stars, of which 3 are new.
			Assert.Equal(start + PiggyBankManager.GetCoinsForStars(3, 3, false), PiggyBankManager.GetCoins());

			// Full enough to buy: the piggy bank's product is offered, and the billing refuses it.
			ServiceManager.PurchaseService.Init();
			EngineHost.RunFrames(2);
			MenuManager.PushMenu("PiggyBankMenu");
			EngineHost.RunFrames(2);
			Assert.True(EngineHost.Tap("PurchaseButton"));
			EngineHost.RunFrames(30);
			// The same total after the refused purchase: the bank isn't emptied, and a warning
			// shows instead.
			Assert.Equal(start + PiggyBankManager.GetCoinsForStars(3, 3, false), PiggyBankManager.GetCoins());
			Assert.NotNull(MenuManager.GetMenu("WarningPopup"));
		}

		[Fact]
		public void SettingsChangedInTheSocialPanelAreKeptOnRestart()
		{
			// The persistent data path is reused for the relaunch below, so the settings saved
			// here are read back.
			string data = Application.persistentDataPath;
			new GameObject("Notifications").AddComponent<Prime31OnLaunchNotificationListener>();
			ServiceManager.NotificationService.Init();
			// The push stand-in's registration answers: notifications are on.
			Assert.True(ServiceManager.NotificationService.NotificationsEnabled);
			Assert.False(string.IsNullOrEmpty(ServiceManager.NotificationService.RegistrationId));

			// What SocialPanelController.SettingsPressed shows.
			GameObject hud = MenuManager.PushMenu("StatusBanner");
			// The settings panel is switched on directly, as the settings button would show it.
			hud.transform.Find("SocialPanel/MainPanel/SettingsPanel").gameObject.SetActive(true);
			// Both toggles set on read back as muted after the relaunch.
			GameObject.Find("SoundToggle").GetComponent<Toggle>().isOn = true;
			GameObject.Find("MusicToggle").GetComponent<Toggle>().isOn = true;
			Assert.True(EngineHost.Tap("FastButton"));
			Assert.True(EngineHost.Tap("NotificationsButton"));
			Assert.False(ServiceManager.NotificationService.NotificationsEnabled);

			Launch.WithServices(data);
			// The listener and the notification service are set up again after the relaunch, so
			// the disabled flag checked below comes from the saved state.
			new GameObject("Notifications").AddComponent<Prime31OnLaunchNotificationListener>();
			ServiceManager.NotificationService.Init();
			Assert.True(SoundManager.SFXMuted);
			Assert.True(SoundManager.MusicMuted);
			Assert.True(DeviceState.GetValue<bool>("fast_game"));
			Assert.False(ServiceManager.NotificationService.NotificationsEnabled);
		}

		[Fact]
		public void FullStarChestOnTheHudOpensWithItsRewards()
		{
			// Exactly the stars the chest needs: the tap spends them to 0 and adds coins before
			// the open animation, which then shows 3 rewards.
			PlayerState.UpdateStarCurrency(GameConfig.instance.StarChest.StarsRequired);
			int coins = PlayerState.GetHardCurrency();
			MenuManager.PushMenu("StatusBanner");
			EngineHost.RunFrames(2);

			Assert.True(EngineHost.Tap("StarChestBadge"));
			EngineHost.RunFrames(5);
			Assert.Equal(0, PlayerState.GetStarCurrency());
			Assert.True(PlayerState.GetHardCurrency() > coins);
			Assert.True(EngineHost.Tap("OpenButton"));
			EngineHost.RunFrames(90);
			Assert.Equal(3, MenuManager.GetMenu("ChestOpenMenu").GetComponentsInChildren<ChestRewardController>().Length);
			Assert.True(EngineHost.Tap("CollectButton"));
			EngineHost.RunFrames(90);
			Assert.Null(MenuManager.GetMenu("ChestOpenMenu"));
		}

		[Fact]
		public void TheLevelNodeChestOnTheMapTellsTheLevelThatOpensIt()
		{
			// Level 9 won: the chest stands on level 10, the next node.
			dynamic session = WorldTests.start(WorldTests.FirstParkDone.Replace("\"progress\":{\"1\":20},\"maxLevel\":20,\"currentLevel\":21", "\"progress\":{\"1\":9},\"maxLevel\":9,\"currentLevel\":10"));
			StartTests.run(session, "tap PlayButton", "frames 200", "tap LevelNodeChest(Clone)", "frames 30");
			// The chest's level is the current one, maxLevel 9 plus 1; the info panel closes by
			// itself within 200 frames.
			Assert.Contains("MainPanel/Label: Reach level 10 to open this chest.", (string)session.Show());
			StartTests.run(session, "frames 200");
			Assert.DoesNotContain("[LevelNodeChestInfo]", (string)session.Show());
			StartTests.run(session, "quit");
		}

		[Fact]
		public void TheLevelNodeChestOnTheMapShowsItsChestAfterItsIntro()
		{
			// Level 9 won: the chest on level 10's node, spawned under its locator, shows once its intro has played.
			dynamic session = WorldTests.start(WorldTests.FirstParkDone.Replace("\"progress\":{\"1\":20},\"maxLevel\":20,\"currentLevel\":21", "\"progress\":{\"1\":9},\"maxLevel\":9,\"currentLevel\":10"));
			StartTests.run(session, "tap PlayButton", "frames 200");
			dynamic locator = ParkScreenTests.find(session, "ChestLocator");
			// A spawned child under the locator, with a nonzero world scale on x, shows the chest
			// after its intro.
			Assert.NotEqual(0, (int)locator.transform.childCount);
			Assert.NotEqual(0f, (float)locator.transform.GetChild(0).lossyScale.x);
			StartTests.run(session, "quit");
		}

		[Fact]
		public void TheTaskMenusAnimalsTabMakesTheShownAnimalTheFavourite()
		{
			PlayerState.UnlockAnimal("animalGiraffe");
			Assert.NotEqual("animalGiraffe", PlayerState.GetFavoriteCreature());
			MenuManager.PushMenu("MultiTaskMenu");
			EngineHost.RunFrames(2);

			Assert.True(EngineHost.Tap("AnimalButton"));
			EngineHost.RunFrames(5);
			// The button order counts: index 0 is the lion and index 1 the giraffe.
			AnimalStreakSelectButton giraffe = MenuManager.GetMenu("MultiTaskMenu").GetComponentsInChildren<AnimalStreakSelectButton>()[1];
			Assert.Equal("animalGiraffe", giraffe.AnimalName);
			// The click is invoked directly on the button rather than tapped by name.
			giraffe.GetComponent<Button>().onClick.Invoke();
			EngineHost.RunFrames(30);
			Assert.True(EngineHost.Tap("FavouriteButton"));
			Assert.Equal("animalGiraffe", PlayerState.GetFavoriteCreature());
			// The lion, a new player's own, is chosen back.
			MenuManager.GetMenu("MultiTaskMenu").GetComponentsInChildren<AnimalStreakSelectButton>()[0].GetComponent<Button>().onClick.Invoke();
			EngineHost.RunFrames(30);
			Assert.True(EngineHost.Tap("FavouriteButton"));
			Assert.Equal("animalLion", PlayerState.GetFavoriteCreature());
			// The test ends by restoring the lion, then closes the menu at once.
			MenuManager.PopNow("MultiTaskMenu");
			EngineHost.RunFrames(5);
		}

		[Fact]
		public void AWinsStarUpdateHoldsTheReturnToTheMapForItsMove()
		{
			// With updateStars set, ActionLevelStars is still on the stack two frames later and
			// gone thirty frames after that.
			GameManager.PostGameInfo = new PostGameInfo { level = 1, wonGame = true, updateStars = true };

			GameManager.ActionFSM.PushState(new ActionLevelStars(), true);
			EngineHost.RunFrames(2);
			Assert.True(GameManager.ActionFSM.ContainsStateInStack("ActionLevelStars"));
			EngineHost.RunFrames(30);
			Assert.False(GameManager.ActionFSM.ContainsStateInStack("ActionLevelStars"));
		}

		[Fact]
		public void AWinAddedToTheFavouritesStreakShowsItsProgressAndGivingUpWarns()
		{
			// The early streak level, the intro tutorial done, a favourite creature and a streak
			// of 1 together make IsRecordingWinStreak true; priorStreak 0 gives the one-win label.
			PlayerState.MaxLevelCompleted = GameConfig.instance.WinStreakEarlyLevel;
			PlayerState.TutorialCompleted("WinStreakTutorial-Intro");
			PlayerState.FavoriteCreature("animalLion");
			PlayerState.SetWinStreak(1);
			GameManager.PostGameInfo = new PostGameInfo { level = PlayerState.MaxLevelCompleted, wonGame = true, priorStreak = 0 };
			Assert.True(WinStreakUtils.IsRecordingWinStreak);

			GameManager.ActionFSM.PushState(new ActionWinStreakProgressCheck(), true);
			EngineHost.RunFrames(60);
			GameObject progress = MenuManager.GetMenu("WinStreakProgress");
			Assert.Equal(Localizer.Key("win_streak_win", "1"), progress.transform.Find("Streak/CurrentWins/Label").GetComponent<Text>().text);
			Assert.True(EngineHost.Tap("CloseButton"));
			EngineHost.RunFrames(30);
			Assert.Null(MenuManager.GetMenu("WinStreakProgress"));

			// Giving a level up with the streak running warns first; Close gives it up.
			bool gaveUp = false;
			// The first callback continues and the second gives up; the popup's Close runs the
			// second.
			GameManager.ActionFSM.PushState(new ActionWinStreakInProgressMenu(() => { }, () => gaveUp = true, Localizer.Key("win_streak_quit_warning")), true);
			Assert.Equal(Localizer.Key("win_streak_win", "1"), MenuManager.GetMenu("WinStreakInProgressPopup").transform.Find("Wins").GetComponent<Text>().text);
			Assert.True(EngineHost.Tap("CloseButton"));
			Assert.True(gaveUp);
		}

		[Fact]
		public void TheHudShowsLivesAndBalances()
		{
			PlayerState.AddHardCurrency(7, false);
			PlayerState.AddLeaves(12);
			// Lives start full before the HUD opens and drop by one afterwards, so the count shown
			// proves that the HUD follows a change; the balances of 7 and 12 show as given, from
			// zero.
			DeviceState.SetLives(GameConfig.instance.DEFAULT_LIVES_COUNT);
			GameObject hud = MenuManager.PushMenu("StatusBanner");
			EngineHost.RunFrames(2);
			DeviceState.SetLives(GameConfig.instance.DEFAULT_LIVES_COUNT - 1);
			EngineHost.RunFrames(2);
			Assert.Equal((GameConfig.instance.DEFAULT_LIVES_COUNT - 1).ToString(), hud.transform.Find("Lives/HeartGroup/Count").GetComponent<Text>().text);
			Assert.Equal("7", hud.transform.Find("Balances/Coins").GetComponent<Text>().text);
			Assert.Equal("12", hud.transform.Find("Balances/Leaves").GetComponent<Text>().text);
		}
	}
}
