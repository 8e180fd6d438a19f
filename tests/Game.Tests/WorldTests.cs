namespace Game.Tests
{
	// Inside the namespace, so Xunit's Assert wins over the game's own global Assert.
	using System;
	using System.IO;
	using Xunit;

	/// <summary>
	/// Taps on the world map, through the host's Session over a saved game, as a tester makes one.
	/// </summary>
	public class WorldTests
	{
		// Level 1 won with three stars and the giraffe's first task done: the state the README's input leaves; today's calendar day collected.
		private const string AfterLevelOne = "{\"v\":0,\"d\":{\"s\":{\"calendar_last_day\":99999999,\"piggyBankIntroViewed\":true,\"piggyBankTimer\":1700000000,\"quests\":{\"park1_giraffe\":{\"state\":2}},\"displayVersion\":1,\"first_launch\":1,"
			+ "\"startHardAwarded\":1,\"lastParkLoaded\":\"RnForest_Park_A\",\"tutorialDone\":{\"GameIntro-1\":true,\"GameIntro-6\":true,"
			+ "\"GameIntro-4\":true,\"GameIntro-PlayButton\":true},\"favoriteCreature\":\"animalLion\",\"progress\":{\"1\":1},\"maxLevel\":1,"
			+ "\"currentLevel\":2,\"levels\":{\"1\":{\"score\":51300,\"stars\":3}},\"inventory\":{\"leaves\":20},\"parkStep\":{\"giraffe_stage1\":true}},"
			+ "\"sid\":null,\"sv\":null}}";

		// Level 20 won and the first park's tasks done, leaves enough for the gate's task; today's calendar day collected and the live events' intros seen.
		internal const string FirstParkDone = "{\"v\":0,\"d\":{\"s\":{\"calendar_last_day\":99999999,\"piggyBankIntroViewed\":true,\"piggyBankTimer\":1700000000,\"event_intro_happy_hour_1\":true,\"event_intro_progression_1\":true,"
			+ "\"event_intro_content_1\":true,\"event_intro_collection_1\":true,\"quests\":{\"park1_giraffe\":{\"state\":3}},\"displayVersion\":1,\"first_launch\":1,"
			+ "\"startHardAwarded\":1,\"lastParkLoaded\":\"RnForest_Park_A\",\"tutorialDone\":{\"GameIntro-1\":true,\"GameIntro-6\":true,\"GameIntro-4\":true,"
			+ "\"GameIntro-PlayButton\":true,\"GameIntro-12\":true,\"GameIntro-12-2\":true},\"favoriteCreature\":\"animalLion\",\"progress\":{\"1\":20},\"maxLevel\":20,\"currentLevel\":21,"
			+ "\"levels\":{\"20\":{\"score\":5000,\"stars\":3}},\"inventory\":{\"leaves\":30},"
			+ "\"parkStep\":{\"giraffe_stage1\":true,\"giraffe_stage2\":true,\"giraffe_stage3\":true}},\"sid\":null,\"sv\":null}}";

		[Fact]
		public void TheGateTaskOpensTheGateIntoTheSecondArea()
		{
			dynamic session = start(FirstParkDone);
			StartTests.run(session, "tap PlayButton", "frames 300", "tap ToggleMapButton", "frames 100");
			Assert.Contains("Description: Open the gate", (string)session.Show());
			StartTests.run(session, "tap UpgradeButton", "frames 600");
			string screen = session.Show();
			Assert.Contains("WelcomeText: Welcome to Rainforest Falls!", screen);
			Assert.Contains("map: levels 21-21, playable: 21", screen);
			StartTests.run(session, "quit");
		}

		[Fact]
		public void WinningTheLastShippedLevelEndsAtTheEndOfContentPopup()
		{
			// The gate opened: the player is in the second area, at its level 21.
			dynamic session = start(FirstParkDone.Replace("\"giraffe_stage3\":true", "\"giraffe_stage3\":true,\"RnForest_A_Gate\":true").Replace("\"leaves\":30", "\"leaves\":10"));
			StartTests.run(session, "tap PlayButton", "frames 300", "tap PlayButton", "frames 200", "tap PlayButton", "frames 200");
			// Swaps that match, red ones first, until the goal is met.
			string screen = session.Show();
			for (int i = 0; i < 20 && !screen.Contains("Goal/Text: \n"); i++)
			{
				int[] swap = StartTests.findSwap(screen);
				StartTests.run(session, string.Format("swap {0} {1} {2} {3}", swap[0], swap[1], swap[2], swap[3]));
				screen = session.Show();
			}
			// The friends' totem comes first (the player meets them from level 10 on).
			StartTests.run(session, "frames 300", "tap CloseButton", "frames 100");
			Assert.Contains("[PostgameMenu]", (string)session.Show());
			StartTests.run(session, "tap NextButton", "frames 300");
			Assert.Contains("[EndOfContentPopup]", (string)session.Show());
			StartTests.run(session, "quit");
		}

		[Fact]
		public void TappingAPlayedLevelsNodeOpensItsMenuToReplayIt()
		{
			dynamic session = start(AfterLevelOne);
			StartTests.run(session, "tap PlayButton", "frames 300");
			Assert.Contains("playable: 1 2, stars: 1 ***", (string)session.Show());

			StartTests.run(session, "tap level_1");
			string screen = session.Show();
			Assert.Contains("[PregameMenuNew]", screen);
			Assert.Contains("Level 01", screen);
			Assert.Contains("Stars/Star3: *", screen);
			StartTests.run(session, "tap PlayButton", "frames 200");
			Assert.Contains("MovesPanel/MainPanel/Text: 20", (string)session.Show());
			StartTests.run(session, "quit");
		}

		[Fact]
		public void TheTimedChestsButtonScaledAwayBeforeItsLevelIsNeitherShownNorTapped()
		{
			dynamic session = start(AfterLevelOne);
			StartTests.run(session, "tap PlayButton", "frames 300");
			Assert.DoesNotContain("(ChestButton)", (string)session.Show());
			StartTests.run(session, "tap ChestButton");
			Assert.DoesNotContain("[TimedChestStore]", (string)session.Show());
			StartTests.run(session, "quit");
		}

		/// <summary>A Session over a data folder holding the saved state.</summary>
		internal static dynamic start(string state)
		{
			string data = Directory.CreateTempSubdirectory().FullName;
			Directory.CreateDirectory(Path.Combine(data, "gs"));
			File.WriteAllText(Path.Combine(data, "gs", "LocalState.json"), state);
			return StartTests.start(data);
		}
	}
}
