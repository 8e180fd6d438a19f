namespace Game.Tests
{
	// Inside the namespace, so Xunit's Assert wins over the game's own global Assert.
	using System.Text.RegularExpressions;
	using Xunit;

	/// <summary>
	/// The card chests on the map: the timed chest from the HUD's badge, opened card by card, through the host's
	/// Session over a saved game.
	/// </summary>
	public class ChestTests
	{
		[Fact]
		public void TheTimedChestOpensWhenReadyGivesItsCardsAndStartsItsTimer()
		{
			dynamic session = WorldTests.start(WorldTests.FirstParkDone);
			StartTests.run(session, "tap PlayButton", "frames 200", "tap ChestButton", "frames 30");
			Assert.Contains("(LowChestButton) Collect", (string)session.Show());

			// The first chest opened is the first-time chest: its cards from the config, one a tap, then all of them.
			StartTests.run(session, "tap LowChestButton", "frames 120", "tap ScreenButton", "frames 120");
			Assert.Contains("Card/Count: x20", (string)session.Show());
			StartTests.run(session, "tap ScreenButton", "frames 60", "tap ScreenButton", "frames 60");
			string screen = session.Show();
			Assert.Contains("Overview/Row1/OverviewCard(Clone)/Count: x1", screen);
			Assert.Contains("Balances/Coins: 20", screen);

			// Closed, it leads on into the card tutorial's park; back on the map, the chest's time runs.
			StartTests.run(session, "tap ScreenButton", "frames 90", "tap CloseButton", "frames 90", "tap ChestButton", "frames 30");
			Assert.Matches(new Regex(@"\(LowChestButton\) 0[01]:\d\d"), (string)session.Show());
			StartTests.run(session, "quit");
		}
	}
}
