namespace Game.Tests
{
	// Inside the namespace, so Xunit's Assert wins over the game's own global Assert.
	using Xunit;

	/// <summary>
	/// The card tutorial's first chest: closed, it leads into the park, whose close goes back to the map; there an animal
	/// that can rank up is pointed at.
	/// </summary>
	public class CardTutorialTests
	{
		[Fact]
		public void ANewPlayersFirstNodeChestLeadsIntoTheParkWhichClosesBackToTheMapAndTheQueueGoesOn()
		{
			// Level 14 won and no chest opened yet (no CardTutorialStep): a chest stands on level 15, the next node.
			// On the map the player's animal opens the chest: its cards, then closed.
			dynamic session = ChestTests.winNextLevel(WorldTests.FirstParkDone, 14);
			StartTests.run(session, "tap ScreenButton", "frames 200", "tap ScreenButton", "frames 100", "tap ScreenButton", "frames 100", "tap ScreenButton", "frames 200");
			// The card tutorial leads into the park, the rest of the post-game queue waiting behind it (level 16 not yet open).
			string screen = session.Show();
			Assert.Contains("[SafariParkMenu]", screen);
			Assert.Contains("playable: 1 2 3 4 5 6 7 8 9 10 11 12 13 14 15, stars", screen);
			// The park's close goes back to the map, and the queue goes on.
			StartTests.run(session, "tap CloseButton", "frames 300");
			screen = session.Show();
			Assert.DoesNotContain("[SafariParkMenu]", screen);
			Assert.Contains("playable: 1 2 3 4 5 6 7 8 9 10 11 12 13 14 15 16, stars", screen);
			StartTests.run(session, "quit");
		}

		[Fact]
		public void InTheParkAGiraffeThatCanRankUpPlaysTheRankUpStepWithItsArrowAndTakesATap()
		{
			// The giraffe unlocked at rank 1 with the two cards its rank-up costs, no chest opened yet: the timed chest leads
			// into the park, where the giraffe's hunger controller points the tutorial at it.
			dynamic session = WorldTests.start(WorldTests.FirstParkDone.Replace("\"state\":3}}", "\"state\":5}},\"animals\":{\"animalGiraffe\":true},"
				+ "\"animalRank\":{\"animalGiraffe\":1},\"animalCards\":{\"animalGiraffe\":2}").Replace("\"GameIntro-12-2\":true", "\"GameIntro-12-2\":true,\"WinStreakTutorial-Intro\":true"));
			StartTests.run(session, "tap PlayButton", "frames 300", "tap CloseButton", "frames 100", "tap ChestButton", "frames 100", "tap LowChestButton", "frames 100",
				"tap ScreenButton", "frames 200", "tap ScreenButton", "frames 100", "tap ScreenButton", "frames 100", "tap ScreenButton", "frames 200");
			string screen = session.Show();
			Assert.Contains("[SafariParkMenu]", screen);
			Assert.Contains("[CardIntro-4]", screen);
			Assert.Contains("[AnimalLevelTutorialArrow]", screen);
			// The park's giraffe takes a tap: its box is on the park screen.
			Assert.True(session.TouchWorld("PfGiraffe(Clone)"));
			StartTests.run(session, "quit");
		}
	}
}
