namespace Game.Tests
{
	// Inside the namespace, so Xunit's Assert wins over the game's own global Assert.
	using Xunit;

	/// <summary>
	/// The second park seen in the park screen: its page, its unlock bubble and SafariNewParkMenu, through the host's Session.
	/// </summary>
	public class NewParkTests
	{
		[Fact]
		public void PagingToTheParkJustUnlockedShowsTheNewParkMenuOnceAndTheMapsParkStays()
		{
			// Level 19 won and no chest opened yet: won, level 20's chest leads into the park screen, the second park unlocked.
			dynamic session = WorldTests.start(WorldTests.FirstParkDone.Replace("\"progress\":{\"1\":20},\"maxLevel\":20,\"currentLevel\":21", "\"progress\":{\"1\":19},\"maxLevel\":19,\"currentLevel\":20"));
			StartTests.run(session, "tap PlayButton", "frames 200", "tap PlayButton", "frames 200", "tap PlayButton", "frames 200");
			string screen = session.Show();
			for (int i = 0; i < 30 && !screen.Contains("Goal/Text: \n"); i++)
			{
				int[] swap = StartTests.findSwap(screen);
				StartTests.run(session, string.Format("swap {0} {1} {2} {3}", swap[0], swap[1], swap[2], swap[3]));
				screen = session.Show();
			}
			StartTests.run(session, "frames 300", "tap CloseButton", "frames 100", "tap NextButton", "frames 300");
			StartTests.run(session, "tap ScreenButton", "frames 200", "tap ScreenButton", "frames 100", "tap ScreenButton", "frames 100", "tap ScreenButton", "frames 200");
			StartTests.run(session, "tap SafariPage(Clone)#3", "frames 300");
			Assert.Contains("[SafariNewParkMenu]", (string)session.Show());
			// Seen once: paged away and back, the park shows with no new-park menu.
			StartTests.run(session, "frames 60", "tap Panel", "frames 60", "tap SafariPage(Clone)#2", "frames 300", "tap SafariPage(Clone)#3", "frames 300");
			screen = session.Show();
			Assert.DoesNotContain("[SafariNewParkMenu]", screen);
			Assert.Contains("Title: Rainforest Falls", screen);
			// Closed, the post-game queue goes on, and the map's park takes its next task: the gate.
			StartTests.run(session, "tap CloseButton", "frames 300", "tap ContinueButton", "frames 200", "tap TapButton", "frames 200", "tap ContinueButton", "frames 200",
				"tap ContinueButton", "frames 200", "tap CloseButton", "frames 300", "tap ToggleMapButton", "frames 100", "tap UpgradeButton", "frames 600");
			Assert.Contains("map: levels 21-21, playable: 21", (string)session.Show());
			StartTests.run(session, "quit");
		}
	}
}
