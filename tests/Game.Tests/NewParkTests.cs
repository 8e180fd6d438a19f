namespace Game.Tests
{
	// Inside the namespace, so Xunit's Assert wins over the game's own global Assert.
	using Xunit;

	/// <summary>
	/// The second park seen in the park screen: its page, its unlock bubble and SafariNewParkMenu, its chest, through the host's Session.
	/// </summary>
	public class NewParkTests
	{
		[Fact]
		public void PagingToTheParkJustUnlockedShowsTheNewParkMenuOnceAndTheMapsParkStays()
		{
			dynamic session = intoTheSecondPark();
			Assert.Contains("[SafariNewParkMenu]", (string)session.Show());
			// Seen once: paged away and back, the park shows with no new-park menu.
			StartTests.run(session, "frames 60", "tap Panel", "frames 60", "tap SafariPage(Clone)#2", "frames 300", "tap SafariPage(Clone)#3", "frames 300");
			string screen = session.Show();
			Assert.DoesNotContain("[SafariNewParkMenu]", screen);
			Assert.Contains("Title: Rainforest Falls", screen);
			// Closed, the post-game queue goes on, and the map's park takes its next task: the gate.
			StartTests.run(session, "tap CloseButton", "frames 300", "tap ContinueButton", "frames 200", "tap TapButton", "frames 200", "tap ContinueButton", "frames 200",
				"tap ContinueButton", "frames 200", "tap CloseButton", "frames 300", "tap ToggleMapButton", "frames 100", "tap UpgradeButton", "frames 600");
			Assert.Contains("map: levels 21-21, playable: 21", (string)session.Show());
			StartTests.run(session, "quit");
		}

		[Fact]
		public void TheParksChestGivesItsRewardOnceThenShowsItsErrorPopupAndTheParkStillCloses()
		{
			dynamic session = intoTheSecondPark();
			StartTests.run(session, "frames 60", "tap Panel", "frames 60", "tap SafariChest(Clone)", "frames 100");
			Assert.Contains("Rewards/SafariParkReward(Clone)/Amount: 10", (string)session.Show());
			StartTests.run(session, "tap CollectButton", "frames 100", "tap SafariChest(Clone)", "frames 100");
			string screen = session.Show();
			Assert.Contains("[SafariChestRewardErrorPopup]", screen);
			// The time left counts from the reward's taking: its hour (GameConfig.json's NamedRewards), not yet gone.
			Assert.Matches(@"\n  Timer: (01:00:00|00:59:\d\d)\n", screen);
			StartTests.run(session, "tap SafariChestRewardErrorPopup/CloseButton", "frames 100", "tap CloseButton", "frames 300");
			Assert.DoesNotContain("[SafariParkMenu]", (string)session.Show());
			StartTests.run(session, "quit");
		}

		// Level 19 won and no chest opened yet: level 20 won, its chest (the card tutorial's first) leads into the park screen,
		// where the second park, unlocked by that level, is paged to.
		private static dynamic intoTheSecondPark()
		{
			dynamic session = ChestTests.winNextLevel(WorldTests.FirstParkDone, 19);
			StartTests.run(session, "tap ScreenButton", "frames 200", "tap ScreenButton", "frames 100", "tap ScreenButton", "frames 100", "tap ScreenButton", "frames 200");
			StartTests.run(session, "tap SafariPage(Clone)#3", "frames 300");
			return session;
		}
	}
}
