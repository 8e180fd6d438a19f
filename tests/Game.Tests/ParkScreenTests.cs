namespace Game.Tests
{
	// Inside the namespace, so Xunit's Assert wins over the game's own global Assert.
	using System.IO;
	using System.Linq;
	using System.Runtime.Loader;
	using System.Text.RegularExpressions;
	using Xunit;

	/// <summary>
	/// The park's screens, its tutorials and the story, as a player reaches them in the host's Session: from a new
	/// player, or from a saved game at the level a screen needs, written into the data folder as a tester would.
	/// </summary>
	public class ParkScreenTests
	{
		[Fact]
		public void TheTitleGivesWayToTheIntroStorysVideoViewThenTheParkOpens()
		{
			dynamic session = StartTests.start(Directory.CreateTempSubdirectory().FullName);
			// The title backdrop stays behind the main menu until the story's video shows.
			Assert.NotNull(find(session, "TitleScreen(Clone)"));
			session.TapFrames = 1;
			StartTests.run(session, "tap PlayButton");
			bool shown = false;
			for (int i = 0; i < 30 && !shown; i++)
			{
				shown = find(session, "Fullscreen(Clone)") != null;
				StartTests.run(session, "frames 1");
			}
			Assert.True(shown);
			StartTests.run(session, "frames 300");
			Assert.Null(find(session, "Fullscreen(Clone)"));
			Assert.Null(find(session, "TitleScreen(Clone)"));
			Assert.Contains("[SafariParkMenu]", (string)session.Show());
			StartTests.run(session, "quit");
		}

		[Fact]
		public void AfterLevelTwoTheTaskMenuTutorialLocksTheMenuUntilTheNextTaskIsDone()
		{
			// Level 3 won with the giraffe's second stage not done: the task menu plays GameIntro-12.
			dynamic session = StartTests.start(saved(3, 40, "\"giraffe_stage1\":true", ""));
			StartTests.run(session, "tap PlayButton", "frames 300", "tap ToggleMapButton", "frames 100");
			string screen = session.Show();
			Assert.Contains("[GameIntro-12]", screen);
			Assert.DoesNotContain("(CloseButton)", screen);
			StartTests.run(session, "tap UpgradeButton", "frames 300", "tap ToggleMapButton", "frames 100");
			screen = session.Show();
			Assert.DoesNotContain("[GameIntro-12]", screen);
			Assert.Contains("Giraffe task UI 03", screen);
			Assert.Contains("(CloseButton)", screen);
			StartTests.run(session, "quit");
		}

		[Fact]
		public void ATaskWithTooFewLeavesOpensCompleteMoreWhosePlayLeadsToTheNextLevel()
		{
			dynamic session = StartTests.start(saved(2, 5, "\"giraffe_stage1\":true", ",\"GameIntro-12\":true"));
			StartTests.run(session, "tap PlayButton", "frames 300", "tap ToggleMapButton", "frames 100", "tap UpgradeButton", "frames 200");
			Assert.Contains("[CompleteMoreMenu]", (string)session.Show());
			StartTests.run(session, "tap PlayButton", "frames 200");
			Assert.Contains("Level 03", (string)session.Show());
			StartTests.run(session, "quit");
		}

		[Fact]
		public void AtTheParksLastLevelWithTasksLeftPlayOffersToUpgradeOrSkip()
		{
			// The first park's last level, read from the park data.
			string config = File.ReadAllText(Path.Combine(System.AppContext.BaseDirectory, "Resources", "SafariConfig.asset"));
			int last = int.Parse(Regex.Match(config, @"WorldList\[1\]\.LastLevel = (\d+)").Groups[1].Value);
			dynamic session = StartTests.start(saved(last, 5, "\"giraffe_stage1\":true", ",\"GameIntro-12\":true,\"GameIntro-12-2\":true"));
			StartTests.run(session, "tap PlayButton", "frames 300", "tap ToggleMapButton", "frames 100", "tap UpgradeButton", "frames 200",
				"tap PlayButton", "frames 200");
			Assert.Contains("[SkipUpgradingMenu]", (string)session.Show());
			StartTests.run(session, "tap PlayOnButton", "frames 100");
			Assert.Contains("[ConfirmSkipUpgradeMenu]", (string)session.Show());
			StartTests.run(session, "tap CancelButton", "frames 100");
			Assert.DoesNotContain("[ConfirmSkipUpgradeMenu]", (string)session.Show());
			StartTests.run(session, "quit");
		}

		[Fact]
		public void TheGiraffesLastStageUnlocksItWithItsPopup()
		{
			dynamic session = StartTests.start(saved(3, 40, "\"giraffe_stage1\":true,\"giraffe_stage2\":true", ",\"GameIntro-12\":true"));
			StartTests.run(session, "tap PlayButton", "frames 300", "tap ToggleMapButton", "frames 100", "tap UpgradeButton");
			bool shown = false;
			for (int i = 0; i < 30 && !shown; i++)
			{
				shown = ((string)session.Show()).Contains("UnlockText: Animal giraffe unlocked!");
				StartTests.run(session, "frames 10");
			}
			Assert.True(shown);
			StartTests.run(session, "frames 300");
			Assert.DoesNotContain("[AnimalUnlockPopup]", (string)session.Show());
			Assert.NotNull(find(session, "PfGiraffe(Clone)"));
			StartTests.run(session, "quit");
		}

		[Fact]
		public void TheParksTabListsTheMapsUnlockedParks()
		{
			dynamic session = StartTests.start(saved(2, 40, "\"giraffe_stage1\":true,\"giraffe_stage2\":true", ",\"GameIntro-12\":true"));
			StartTests.run(session, "tap PlayButton", "frames 300", "tap ToggleMapButton", "frames 100", "tap WorldButton", "frames 60");
			string screen = session.Show();
			// The first park only: the content event's park is not one of the map's.
			Assert.Single(Regex.Matches(screen, @"\(World\(Clone\)\) Rainforest\n"));
			StartTests.run(session, "tap World(Clone)", "frames 100");
			Assert.DoesNotContain("[MultiTaskMenu]", (string)session.Show());
			StartTests.run(session, "quit");
		}

		[Fact]
		public void TheParksHatButtonListsTheHatsAndPutsAnUnlockedOneOnTheFavouriteAnimal()
		{
			// A player before the intro, the lion their favourite, who holds the safari hat.
			string data = Directory.CreateTempSubdirectory().FullName;
			Directory.CreateDirectory(Path.Combine(data, "gs"));
			File.WriteAllText(Path.Combine(data, "gs", "LocalState.json"),
				"{\"v\":0,\"d\":{\"s\":{\"hats\":{\"hatSafari\":true},\"favoriteCreature\":\"animalLion\"},\"sid\":null,\"sv\":null}}");
			dynamic session = StartTests.start(data);
			StartTests.run(session, "tap PlayButton", "frames 300", "tap HatButton", "frames 60");
			Assert.Contains("(hatSafari) hatSafari\n", (string)session.Show());
			StartTests.run(session, "tap hatSafari", "frames 60");
			Assert.DoesNotContain("[HatSelectionMenuNew]", (string)session.Show());
			StartTests.run(session, "tap HatButton", "frames 60");
			Assert.Contains("(hatSafari) hatSafari *", (string)session.Show());
			StartTests.run(session, "tap HatSelectionMenuNew/CloseButton", "frames 60");
			Assert.DoesNotContain("[HatSelectionMenuNew]", (string)session.Show());
			StartTests.run(session, "quit");
		}

		[Fact]
		public void AWonLevelShowsTheFriendsTotemBeforeThePostGameMenu()
		{
			// From level 10 on the player meets the server's friends (jam social); level 1 replayed from the map.
			dynamic session = StartTests.start(saved(20, 5, "\"giraffe_stage1\":true,\"giraffe_stage2\":true,\"giraffe_stage3\":true",
				",\"GameIntro-12\":true,\"GameIntro-12-2\":true"));
			string screen = replayLevelOne(session);
			Assert.Contains("[TotemMenu]", screen);
			Assert.Contains("Totem(Clone)/Name: You", screen);
			Assert.Contains("Totem(Clone)/Rank: 2", screen);
			StartTests.run(session, "tap CloseButton", "frames 100");
			Assert.Contains("[PostgameMenu]", (string)session.Show());
			StartTests.run(session, "quit");
		}

		[Fact]
		public void PastLevelFourWithTheGiraffeTheAnimalsTabPlaysTheWinStreakTutorialThroughToItsClose()
		{
			dynamic session = StartTests.start(saved(5, 5, "\"giraffe_stage1\":true,\"giraffe_stage2\":true,\"giraffe_stage3\":true",
				",\"GameIntro-12\":true,\"GameIntro-12-2\":true",
				"\"quests\":{\"park1_giraffe\":{\"state\":5}},\"animals\":{\"animalLion\":true,\"animalGiraffe\":true}"));
			StartTests.run(session, "tap PlayButton", "frames 300");
			string screen = session.Show();
			Assert.Contains("Title: Multi menu animals", screen);
			Assert.Contains("[WinStreakTutorial-Intro]", screen);
			// The intro's Continue; the Animals tab blocks input a while, then asks for a favourite, then to close.
			StartTests.run(session, "tap ContinueButton", "frames 120");
			Assert.Contains("[WinStreakTutorial-SelectAnimal]", (string)session.Show());
			StartTests.run(session, "tap FavouriteButton", "frames 60");
			Assert.Contains("[WinStreakTutorial-CloseMenu]", (string)session.Show());
			StartTests.run(session, "tap ContinueButton", "frames 100");
			Assert.DoesNotContain("[MultiTaskMenu]", (string)session.Show());
			StartTests.run(session, "quit");
		}

		[Fact]
		public void PastTheWinStreakLevelTheGiraffesIntroGoesOnToPickingAFavourite()
		{
			// The first park done and the giraffe unlocked (as a player who did its last task has it): the win-streak
			// intro shows the giraffe's streak, whose tiers must be there for its Continue to go on.
			dynamic session = WorldTests.start(WorldTests.FirstParkDone.Replace("\"favoriteCreature\"", "\"animals\":{\"animalGiraffe\":true},\"favoriteCreature\""));
			StartTests.run(session, "tap PlayButton", "frames 300", "tap CloseButton", "frames 100");
			Assert.Contains("[WinStreakTutorial-Intro]", (string)session.Show());
			StartTests.run(session, "tap ContinueButton", "frames 120");
			Assert.Contains("[WinStreakTutorial-SelectAnimal]", (string)session.Show());
			StartTests.run(session, "quit");
		}

		[Fact]
		public void AtTheParksLastLevelWithTasksLeftTheTaskMenuOpensWithTheDoorReminder()
		{
			// The collection event's tiers already reached, so no tier's rewards come after the level.
			dynamic session = StartTests.start(saved(20, 5, "\"giraffe_stage1\":true", ",\"GameIntro-12\":true,\"GameIntro-12-2\":true",
				"\"quests\":{\"park1_giraffe\":{\"state\":2}},\"collection_collection_1_1796083200_0\":10,\"collection_collection_1_1796083200_1\":30"));
			replayLevelOne(session);
			StartTests.run(session, "tap CloseButton", "frames 100", "tap NextButton", "frames 300", "type NameInput Tester",
				"tap NameOkButton", "frames 300");
			string screen = session.Show();
			Assert.Contains("[MultiTaskMenu]", screen);
			Assert.Contains("[GenericSafariDialogReversed]", screen);
			StartTests.run(session, "tap Panel", "frames 30", "tap Panel", "frames 100");
			Assert.DoesNotContain("[GenericSafariDialogReversed]", (string)session.Show());
			StartTests.run(session, "quit");
		}

		// From the map, level 1's node, its Play, and swaps until the level is won; the screen after.
		private static string replayLevelOne(dynamic session)
		{
			StartTests.run(session, "tap PlayButton", "frames 300", "tap level_1", "frames 200", "tap PlayButton", "frames 200");
			string screen = session.Show();
			for (int i = 0; i < 20 && screen.Contains("AWAITING_MOVE"); i++)
			{
				int[] swap = StartTests.findSwap(screen);
				StartTests.run(session, string.Format("swap {0} {1} {2} {3}", swap[0], swap[1], swap[2], swap[3]));
				screen = session.Show();
			}
			StartTests.run(session, "frames 300");
			return session.Show();
		}

		/// <summary>
		/// A data folder holding a saved game: levels 1 to maxLevel won with three stars, the leaves, the park steps
		/// done, the giraffe's quest (or animal) and the tutorials seen after the first ones; the live events' intros seen and today's calendar day
		/// collected.
		/// </summary>
		private static string saved(int maxLevel, int leaves, string parkSteps, string tutorials,
			string giraffe = "\"quests\":{\"park1_giraffe\":{\"state\":2}}")
		{
			string data = Directory.CreateTempSubdirectory().FullName;
			string levels = string.Join(",", Enumerable.Range(1, maxLevel).Select(l => "\"" + l + "\":{\"score\":50000,\"stars\":3,\"attempts\":0}"));
			Directory.CreateDirectory(Path.Combine(data, "gs"));
			File.WriteAllText(Path.Combine(data, "gs", "LocalState.json"), "{\"v\":0,\"d\":{\"s\":{\"first_launch\":1,\"startHardAwarded\":1,\"calendar_last_day\":99999999,\"piggyBankIntroViewed\":true,\"piggyBankTimer\":1700000000,"
				+ "\"event_intro_happy_hour_1\":true,\"event_intro_progression_1\":true,\"event_intro_content_1\":true,\"event_intro_collection_1\":true,"
				+ "\"lastParkLoaded\":\"RnForest_Park_A\"," + giraffe + ",\"favoriteCreature\":\"animalLion\","
				+ "\"tutorialDone\":{\"GameIntro-1\":true,\"GameIntro-6\":true,\"GameIntro-4\":true,\"GameIntro-PlayButton\":true" + tutorials + "},"
				+ "\"progress\":{\"1\":" + maxLevel + "},\"maxLevel\":" + maxLevel + ",\"currentLevel\":" + (maxLevel + 1) + ",\"levels\":{" + levels + "},"
				+ "\"inventory\":{\"leaves\":" + leaves + "},\"parkStep\":{" + parkSteps + "}},\"sid\":null,\"sv\":null}}");
			File.WriteAllText(Path.Combine(data, "PlayerPrefs.json"), "{\"lives\":[\"s\",\"5\"]}");
			return data;
		}

		// The live object of that name in the Session's own load of the engine, or null.
		internal static object find(dynamic session, string name)
		{
			var engine = AssemblyLoadContext.GetLoadContext(((object)session).GetType().Assembly).Assemblies.First(a => a.GetName().Name == "Stubs");
			return engine.GetType("UnityEngine.GameObject").GetMethod("Find").Invoke(null, new object[] { name });
		}
	}
}
