namespace Game.Tests
{
	// Inside the namespace, so Xunit's Assert wins over the game's own global Assert.
	using Xunit;

	/// <summary>
	/// The card tutorial's first chest: closed, it leads into the park, whose close goes back to the map.
	/// </summary>
	public class CardTutorialTests
	{
		[Fact]
		public void ANewPlayersFirstNodeChestLeadsIntoTheParkWhichClosesBackToTheMapAndTheQueueGoesOn()
		{
			// Level 14 won and no chest opened yet (no CardTutorialStep): a chest stands on level 15, the next node.
			dynamic session = WorldTests.start(WorldTests.FirstParkDone.Replace("\"progress\":{\"1\":20},\"maxLevel\":20,\"currentLevel\":21", "\"progress\":{\"1\":14},\"maxLevel\":14,\"currentLevel\":15"));
			StartTests.run(session, "tap PlayButton", "frames 200", "tap PlayButton", "frames 200", "tap PlayButton", "frames 200");
			string screen = session.Show();
			for (int i = 0; i < 30 && !screen.Contains("Goal/Text: \n"); i++)
			{
				int[] swap = StartTests.findSwap(screen);
				StartTests.run(session, string.Format("swap {0} {1} {2} {3}", swap[0], swap[1], swap[2], swap[3]));
				screen = session.Show();
			}
			// The friends' totem, the post-game menu, then on the map the player's animal opens the chest: its cards, then closed.
			StartTests.run(session, "frames 300", "tap CloseButton", "frames 100", "tap NextButton", "frames 300");
			StartTests.run(session, "tap ScreenButton", "frames 200", "tap ScreenButton", "frames 100", "tap ScreenButton", "frames 100", "tap ScreenButton", "frames 200");
			// The card tutorial leads into the park, the rest of the post-game queue waiting behind it (level 16 not yet open).
			screen = session.Show();
			Assert.Contains("[SafariParkMenu]", screen);
			Assert.Contains("playable: 1 2 3 4 5 6 7 8 9 10 11 12 13 14 15, stars", screen);
			// The park's close goes back to the map, and the queue goes on.
			StartTests.run(session, "tap CloseButton", "frames 300");
			screen = session.Show();
			Assert.DoesNotContain("[SafariParkMenu]", screen);
			Assert.Contains("playable: 1 2 3 4 5 6 7 8 9 10 11 12 13 14 15 16, stars", screen);
			StartTests.run(session, "quit");
		}
	}
}
