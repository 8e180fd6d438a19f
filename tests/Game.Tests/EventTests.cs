namespace Game.Tests
{
	// Inside the namespace, so Xunit's Assert wins over the game's own global Assert.
	using System;
	using System.IO;
	using Xunit;

	/// <summary>
	/// The live events of GameConfig.json, for a player past level 2 (a saved game, as a tester writes it).
	/// </summary>
	public class EventTests
	{
		// A player who has won levels 1 and 2 and done the giraffe's first two tasks.
		private const string LevelTwoState = "{\"v\":0,\"d\":{\"s\":{\"piggyBankIntroViewed\":true,\"piggyBankTimer\":1700000000,\"quests\":{\"park1_giraffe\":{\"state\":2}},\"first_launch\":1," +
			"\"startHardAwarded\":1,\"lastParkLoaded\":\"RnForest_Park_A\",\"tutorialDone\":{\"GameIntro-1\":true,\"GameIntro-6\":true," +
			"\"GameIntro-4\":true,\"GameIntro-PlayButton\":true},\"favoriteCreature\":\"animalLion\",\"progress\":{\"1\":1,\"2\":1}," +
			"\"maxLevel\":2,\"currentLevel\":3,\"levels\":{\"1\":{\"score\":5000,\"stars\":3},\"2\":{\"score\":5000,\"stars\":2}}," +
			"\"inventory\":{\"leaves\":20},\"parkStep\":{\"giraffe_stage1\":true,\"giraffe_stage2\":true}},\"sid\":null,\"sv\":null}}";

		// The live events' intros seen.
		private const string IntrosSeen = "\"event_intro_happy_hour_1\":true,\"event_intro_progression_1\":true,\"event_intro_content_1\":true,\"event_intro_collection_1\":true,";

		// The same player once the events' intros have been seen.
		internal static readonly string IntrosSeenState = LevelTwoState.Replace("\"first_launch\":1,", "\"first_launch\":1," + IntrosSeen);

		// Level 20 won and the first park's tasks done (as host/Saves/FirstParkDone.json), the intros seen; the progression
		// event began at level 19, so its first chest (one level on) is earned.
		internal const string ParkDoneState = "{\"v\":0,\"d\":{\"s\":{\"piggyBankIntroViewed\":true,\"piggyBankTimer\":1700000000,\"quests\":{\"park1_giraffe\":{\"state\":3}},\"displayVersion\":1,\"first_launch\":1," + IntrosSeen
			+ "\"startHardAwarded\":1,\"lastParkLoaded\":\"RnForest_Park_A\",\"tutorialDone\":{\"GameIntro-1\":true,\"GameIntro-6\":true,\"GameIntro-4\":true,"
			+ "\"GameIntro-PlayButton\":true,\"GameIntro-12\":true,\"GameIntro-12-2\":true},\"favoriteCreature\":\"animalLion\",\"progress\":{\"1\":20},\"maxLevel\":20,\"currentLevel\":21,"
			+ "\"levels\":{\"20\":{\"score\":5000,\"stars\":3}},\"inventory\":{\"leaves\":30},\"progression_progression_1_1796083200_start\":19,"
			+ "\"parkStep\":{\"giraffe_stage1\":true,\"giraffe_stage2\":true,\"giraffe_stage3\":true}},\"sid\":null,\"sv\":null}}";

		// Level 3 replayed from its node by the player of ParkDoneState (its start draws the lucky chest's roll): swaps that
		// meet its goal.
		private static readonly string[] LevelThreeReplayed = { "tap level_3", "frames 401", "tap PlayButton", "frames 200", "swap 0 3 0 4",
			"swap 6 5 6 6", "swap 4 6 4 7", "swap 4 5 5 5", "swap 0 1 1 1", "swap 0 6 1 6", "swap 4 3 4 4", "swap 3 6 3 7", "swap 0 6 0 7",
			"swap 0 7 1 7", "swap 1 3 2 3", "swap 1 2 2 2", "swap 1 1 1 2", "swap 0 5 1 5", "frames 300" };

		internal static dynamic startAtLevelThree(string data, string state = LevelTwoState)
		{
			if (!Directory.Exists(Path.Combine(data, "gs")))
			{
				Directory.CreateDirectory(Path.Combine(data, "gs"));
				File.WriteAllText(Path.Combine(data, "gs", "LocalState.json"), state);
			}
			dynamic session = StartTests.start(data);
			StartTests.run(session, "tap PlayButton", "frames 300");
			// The day's calendar reward first.
			StartTests.run(session, "tap CollectButton", "frames 100", "tap TapButton", "frames 100");
			return session;
		}

		[Fact]
		public void EachEventShowsItsIntroOnceAndItsBadgeOnTheMap()
		{
			string data = Directory.CreateTempSubdirectory().FullName;
			dynamic session = startAtLevelThree(data);
			Assert.Contains("[EventProgressionIntroMenu]", (string)session.Show());
			StartTests.run(session, "tap CloseButton");
			Assert.Contains("[EventContentIntroMenu]", (string)session.Show());
			StartTests.run(session, "tap PlayButton");
			string screen = session.Show();
			Assert.Contains("[ContentEventMenu]", screen);
			Assert.Contains("TextPanel/Text: Collect <color=#005EFF>red</color>", screen);
			// Close leaves the event's map; the collection intro stays until its Continue.
			StartTests.run(session, "tap CloseButton");
			screen = session.Show();
			Assert.DoesNotContain("[ContentEventMenu]", screen);
			Assert.Contains("(ContinueButton)", screen);
			StartTests.run(session, "quit");

			// Started again, the intros have been seen: the map's HUD shows each event's badge.
			session = startAtLevelThree(data);
			screen = session.Show();
			Assert.DoesNotContain("Intro", screen);
			Assert.Contains("CollectionEventBadge(Clone)/Progress: 0/10", screen);
			Assert.Contains("(ProgressionBadgeButton)", screen);
			Assert.Contains("(ContentBadgeButton)", screen);
			StartTests.run(session, "quit");
		}
	

		[Fact]
		public void WinningALevelCountsItsRedPiecesAndTheTierReachedGivesItsRewards()
		{
			dynamic session = startAtLevelThree(Directory.CreateTempSubdirectory().FullName, IntrosSeenState);
			winLevelThree(session);
			Assert.Contains("[PostgameMenu]", (string)session.Show());
			// Back on the map, the task menu first; then the tier reached (ten red pieces) and its rewards.
			StartTests.run(session, "tap NextButton", "frames 300", "tap CloseButton", "frames 200");
			Assert.Contains("[CollectionEventRewards-1]", (string)session.Show());
			StartTests.run(session, "tap ContinueButton", "frames 100");
			string screen = session.Show();
			Assert.Contains("[RewardsMenu]", screen);
			StartTests.run(session, "tap TapButton", "tap TapButton", "frames 100", "tap ContinueButton", "frames 300");
			// The next tier's intro follows.
			Assert.Contains("[CollectionEventIntro-1]", (string)session.Show());
			StartTests.run(session, "quit");
		}

		[Fact]
		public void AMoveThatBreaksRedPiecesShowsTheirCountInTheLevel()
		{
			dynamic session = startAtLevelThree(Directory.CreateTempSubdirectory().FullName, IntrosSeenState);
			StartTests.run(session, "tap PlayButton", "frames 200", "tap PlayButton", "frames 200");
			string screen = session.Show();
			Assert.Contains("CollectionEventFeedback/GoalCount: \n", screen);
			int[] swap = StartTests.findSwap(screen);
			StartTests.run(session, string.Format("swap {0} {1} {2} {3}", swap[0], swap[1], swap[2], swap[3]));
			Assert.Matches(@"CollectionEventFeedback/GoalCount: \+[1-9]", (string)session.Show());
			StartTests.run(session, "quit");
		}

		[Fact]
		public void TheGateIntoTheNextAreaOpensTheProgressionChestOfALevelBeaten()
		{
			dynamic session = startAtLevelThree(Directory.CreateTempSubdirectory().FullName, ParkDoneState);
			StartTests.run(session, "tap ToggleMapButton", "frames 100", "tap UpgradeButton", "frames 600");
			string screen = session.Show();
			Assert.Contains("map: levels 21-21", screen);
			Assert.Contains("[OpenProgressionChestPopup]", screen);
			StartTests.run(session, "tap CollectButton", "frames 200");
			Assert.DoesNotContain("[OpenProgressionChestPopup]", (string)session.Show());
			StartTests.run(session, "quit");
		}

		[Fact]
		public void TheHappyHourPastItsLevelShowsItsIntroAndALevelIsPlayedWithNoLivesLeft()
		{
			string data = Directory.CreateTempSubdirectory().FullName;
			// No lives left, the last one just spent.
			long now = System.DateTimeOffset.UtcNow.ToUnixTimeSeconds();
			File.WriteAllText(Path.Combine(data, "PlayerPrefs.json"), "{\"lives\":[\"s\",\"0\"],\"lives_ts\":[\"s\",\"" + now + "\"]}");
			dynamic session = startAtLevelThree(data, ParkDoneState.Replace("\"event_intro_happy_hour_1\":true,", ""));
			Assert.Contains("[EventLivesIntroMenu]", (string)session.Show());
			StartTests.run(session, "tap CloseButton", "tap level_20", "tap PlayButton", "frames 200");
			Assert.Contains("MovesPanel/MainPanel/Text: 25", (string)session.Show());
			StartTests.run(session, "quit");
		}

		[Fact]
		public void AClanMemberGetsTheServersTeamChallengeAndItsRedPiecesCountForTheClan()
		{
			TeamCollectionEvent team = joinedWithChallenge();
			ServiceManager.SocialEventsManager.StartLevel(3, false);
			for (int i = 0; i < 12; i++)
			{
				ServiceManager.SocialEventsManager.Collect(i % 2 == 0 ? "red" : "blue");
			}
			ServiceManager.SocialEventsManager.CompleteLevel(true, 3, false);
			System.Collections.Generic.List<ChallengeLeaderboardData> board = null;
			ServiceManager.ChallengeService.GetMatchLeaderboard(team.EventId, (ok, data) => board = data);
			Launch.Answered(() => board != null);
			ChallengeLeaderboardData mine = Assert.Single(board, entry => entry.Id == ServiceManager.ClanService.MyClan.UniqueID);
			Assert.Equal(126, mine.Score);
		}

		[Fact]
		public void TheClanChatsChallengePanelShowsTheClansRankAndTotal()
		{
			joinedWithChallenge();
			UnityEngine.GameObject panel = new UnityEngine.GameObject("ClanEventInfo");
			panel.SetActive(false);
			ClanEventInfoController info = panel.AddComponent<ClanEventInfoController>();
			info.RankLabel = new UnityEngine.GameObject("Rank").AddComponent<UnityEngine.UI.Text>();
			info.CollectedLabel = new UnityEngine.GameObject("Collected").AddComponent<UnityEngine.UI.Text>();
			panel.SetActive(true);
			Launch.Answered(() => info.RankLabel.text != string.Empty);
			// Lion Pride leads the clans with the 120 pieces the server's data gives it.
			Assert.Equal("Clan rank: <color=#411C00FF>1</color>", info.RankLabel.text);
			Assert.Equal("<color=#411C00FF>120</color> collected", info.CollectedLabel.text);
		}

		[Fact]
		public void ABoardOfClansThatTheServerRefusesIsStillAnswered()
		{
			TeamCollectionEvent team = joinedWithChallenge();
			// The leader kicks the player meanwhile: the server refuses the match's board.
			GameServer.Server.Call("p_ravi", "clan.kick", gs.data.Data.Obj("id", ServiceManager.ClanService.MyClan.UniqueID, "user", ServiceManager.M3AClient.ClientId));
			bool answered = false;
			System.Collections.Generic.List<ClanLeaderboardData> clans = new System.Collections.Generic.List<ClanLeaderboardData>();
			ServiceManager.ChallengeService.GetClansWithMatchLeaderboard(team.EventId, board => { answered = true; clans = board; });
			Launch.Answered(() => answered);
			Assert.Null(clans);
		}

		// A player past level 15 who joins Lion Pride through the game's services and gets the server's team challenge.
		private static TeamCollectionEvent joinedWithChallenge()
		{
			Launch.WithServices();
			GameConfig.instance.Mode.ClansEnabled = true;
			((LANVANIA.GameServices.M3AClient)ServiceManager.M3AClient).CheckClanFlag();
			PlayerState.MaxLevelCompleted = 15;
			// As CommonStartup starts it.
			ServiceManager.SocialEventsManager.Init();
			ClanSearchResult search = null;
			ServiceManager.ClanService.Search("Lion Pride", null, false, result => search = result);
			Launch.Answered(() => search != null);
			ClanPlayerResult joined = null;
			ServiceManager.ClanService.Join(search.clans[0], result => joined = result);
			Launch.Answered(() => joined != null);
			Assert.Null(joined.error);

			// The challenge list comes with the answer to the next out-of-band exchange, its clan match with the one after.
			gs.GS.Api.Update();
			UnityEngine.EngineHost.RunFrames(2);
			gs.GS.Api.Update();
			UnityEngine.EngineHost.RunFrames(2);
			TeamCollectionEvent team = Assert.IsType<TeamCollectionEvent>(Assert.Single(ServiceManager.ChallengeService.CurrentTeamEvents));
			Assert.True(team.IsActive());
			return team;
		}

		[Fact]
		public void JoiningAClanOpensTheTeamChallengesIntroWithItsLeaderboardOfClans()
		{
			dynamic session = startAtLevelThree(Directory.CreateTempSubdirectory().FullName, ParkDoneState);
			StartTests.run(session, "tap ClanButton", "frames 100", "tap ClanListElement(Clone)", "frames 100", "tap RequestJoinButton", "frames 300");
			string screen = session.Show();
			Assert.Contains("[TeamCollectionEventIntroPopup]", screen);
			Assert.Contains("Clan1/ClanName: Lion Pride", screen);
			Assert.Contains("(TeamCollectionBadgeButton)", screen);
			// The badge asks for the match's leaderboard and then clears its rank; the answer, a frame later, fills it.
			Assert.Contains("EventBadges/TeamCollectionEventBadge(Clone)/Rank: 1", screen);
			StartTests.run(session, "quit");
		}

		[Fact]
		public void ATapOnAChestOnTheTrackShowsItsTiersRewardsNotTheLevelUnderIt()
		{
			// The event began at level 18: the first tier's chest stands on level 20's node.
			string state = ParkDoneState.Replace("_start\":19", "_start\":18");
			dynamic session = startAtLevelThree(Directory.CreateTempSubdirectory().FullName, state);
			StartTests.run(session, "tap PfChestLow(Clone)", "frames 30");
			string screen = session.Show();
			Assert.Contains("Rewards/Label: 5", screen);
			Assert.DoesNotContain("[PregameMenuNew]", screen);
			StartTests.run(session, "quit");
		}

		[Fact]
		public void TheLastTierOffersItsUpsellThroughTheStoreUnpaidThenTheOutro()
		{
			// The first tier reached, 25 of the last tier's 30 red pieces collected.
			string state = IntrosSeenState.Replace("\"first_launch\":1,", "\"first_launch\":1,\"collection_collection_1_1796083200_0\":10,\"collection_collection_1_1796083200_1\":25,");
			dynamic session = startAtLevelThree(Directory.CreateTempSubdirectory().FullName, state);
			winLevelThree(session);
			StartTests.run(session, "tap NextButton", "frames 300", "tap CloseButton", "frames 200", "tap ContinueButton", "frames 200");
			Assert.Contains("[CollectionEventRewards-3]", (string)session.Show());
			StartTests.run(session, "tap ContinueButton", "frames 200", "tap UpsellButton", "frames 100", "tap TapButton", "tap TapButton", "frames 200");
			// Billing answers unpaid: the store's error, no upsell rewards; then the event's outro.
			Assert.Contains("Message: Purchase error.", (string)session.Show());
			StartTests.run(session, "tap OkayButton", "frames 300");
			Assert.Contains("[CollectionEventOutro-1]", (string)session.Show());
			StartTests.run(session, "quit");
		}

		[Fact]
		public void AfterTheContentEventsMapTheMapsTaskIsUpgradedInItsPark()
		{
			dynamic session = startAtLevelThree(Directory.CreateTempSubdirectory().FullName);
			// The intros, the content event's map closed, then the collection event's intro.
			StartTests.run(session, "tap CloseButton", "tap CloseButton", "tap PlayButton", "tap CloseButton", "tap ContinueButton", "tap CloseButton", "frames 60");
			StartTests.run(session, "tap ToggleMapButton", "frames 60", "tap UpgradeButton", "frames 200");
			Assert.Contains("UnlockText: Animal giraffe unlocked!", (string)session.Show());
			StartTests.run(session, "quit");
		}

		[Fact]
		public void TheContentEventsMapHasANodeForItsFirstLevelThatIsPlayed()
		{
			dynamic session = startAtLevelThree(Directory.CreateTempSubdirectory().FullName, IntrosSeenState);
			StartTests.run(session, "tap ContentBadgeButton", "frames 100", "tap LevelNode(Clone)", "frames 100");
			Assert.Contains("Portrait/LevelLabel: Level 01", (string)session.Show());
			StartTests.run(session, "tap PlayButton", "frames 200");
			Assert.Contains("board 7x7", (string)session.Show());
			StartTests.run(session, "quit");
		}

		internal static void winLevelThree(dynamic session, bool fromMap = true)
		{
			StartTests.run(session, fromMap ? "tap PlayButton" : "frames 1", "frames 200", "tap PlayButton", "frames 200");
			string screen = session.Show();
			for (int i = 0; i < 24 && screen.Contains("board ") && !screen.Contains("Goal/Text: \n"); i++)
			{
				int[] swap = StartTests.findSwap(screen, 'Y');
				StartTests.run(session, string.Format("swap {0} {1} {2} {3}", swap[0], swap[1], swap[2], swap[3]));
				screen = session.Show();
			}
			StartTests.run(session, "frames 300");
		}

		[Fact]
		public void TheServersSaleAfterLevelThreeIsBoughtThroughTheStoreUnpaid()
		{
			// Level 20 won, the collection event's tiers reached; level 3 replayed from its node.
			string state = ParkDoneState.Replace("\"first_launch\":1,", "\"first_launch\":1,\"collection_collection_1_1796083200_0\":10,\"collection_collection_1_1796083200_1\":30,");
			dynamic session = startAtLevelThree(Directory.CreateTempSubdirectory().FullName, state);
			StartTests.run(session, LevelThreeReplayed);
			Assert.Contains("[InputBlocker]", (string)session.Show());
			StartTests.run(session, "tap purchase", "frames 100", "tap CloseButton", "frames 100");
			// Billing answers unpaid: the purchase is cancelled, nothing given.
			Assert.Contains("Message: Purchase cancelled.", (string)session.Show());
			StartTests.run(session, "quit");
		}

		[Fact]
		public void TheServersSaleClosedLeavesItsTimedBadgeWhoseTapOffersTheServersLinkToTheSettingsMenu()
		{
			string state = ParkDoneState.Replace("\"first_launch\":1,", "\"first_launch\":1,\"collection_collection_1_1796083200_0\":10,\"collection_collection_1_1796083200_1\":30,");
			dynamic session = startAtLevelThree(Directory.CreateTempSubdirectory().FullName, state);
			StartTests.run(session, LevelThreeReplayed);
			// The sale closed unbought, then the level's leaderboard and its result.
			StartTests.run(session, "tap close", "frames 100", "tap CloseButton", "frames 100", "tap NextButton", "frames 300", "type NameInput Ana", "tap NameOkButton", "frames 200");
			// Back on the map (its name asked first), the sale's badge counts down to its expiry (the server's 2100-01-01).
			int daysLeft = (int)(new DateTime(2100, 1, 1, 0, 0, 0, DateTimeKind.Utc) - DateTime.UtcNow).TotalDays;
			Assert.Contains("EventBadges/CrmSaleTimedBadge(Clone)/Timer: " + daysLeft + "d", (string)session.Show());
			// The task menu closed: the sale's badge brings the server's settings link, whose ok opens the menu.
			StartTests.run(session, "tap CloseButton", "frames 100", "tap CrmSaleBadgeButton", "frames 100", "tap ok", "frames 200");
			Assert.Contains("[SettingsMenu]", (string)session.Show());
			StartTests.run(session, "quit");
		}
	}
}
