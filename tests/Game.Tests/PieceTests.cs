namespace Game.Tests
{
	// Inside the namespace, so Xunit's Assert wins over the game's own global Assert.
	using System.Linq;
	using System.Text.RegularExpressions;
	using Xunit;

	/// <summary>
	/// The pieces whose views hold their own models (vine, popsicle, dual alternator, lava cake, zoom cloud, small snake),
	/// each in the first-track level that ships it, played from the map as a tester would: its goal, the first the HUD
	/// shows, counts the piece broken or collected as its model says, and a lootable piece drops its loot from the level's pool.
	/// </summary>
	public class PieceTests
	{
		[Theory]
		// A popsicle under ice (2x1) is collected once both its tiles are free of ice.
		[InlineData(4, "1", "", 0, "swap 2 3 3 3")]
		// A vine breaks from a match beside it (it spreads over the waffles meanwhile).
		[InlineData(5, "2", "1", 0, "swap 2 2 2 1")]
		// Two dual alternators break from one match beside both, in their reward state: three loot each.
		[InlineData(13, "2", "", 6, "swap 4 5 4 6")]
		// A lava cake (2x2) takes three hits; the last drops its five loot.
		[InlineData(14, "3", "", 5, "swap 3 5 3 6", "swap 4 1 5 1", "swap 2 4 2 5", "swap 2 4 2 5")]
		// A zoom cloud slides away every third move, laying cover on the tiles it passes, and breaks from a match beside it.
		[InlineData(16, "1", "", 0, "swap 0 3 0 4", "swap 2 5 2 6", "swap 3 1 4 1", "swap 1 2 2 2")]
		// A small snake (three tiles in a line) takes three hits, one a match, though the match runs along all its tiles.
		[InlineData(18, "3", "1", 0, "swap 5 5 6 5", "swap 5 2 5 3")]
		[InlineData(18, "3", "", 0, "swap 5 5 6 5", "swap 5 2 5 3", "swap 4 3 4 4", "swap 4 3 4 4")]
		public void PieceIsBrokenAsItsModelSays(int level, string before, string after, int loot, params string[] swaps)
		{
			string log = TrackLevelTests.logOf(() =>
			{
				dynamic session = StartTests.start(TrackLevelTests.savedGame());
				StartTests.run(session, "tap PlayButton", "frames 300", "tap level_" + level, "frames 100", "tap PlayButton", "frames 300");
				Assert.Contains("Goal/Text: " + before + "\n", (string)session.Show());
				StartTests.run(session, swaps.Concat(new[] { "frames 60" }).ToArray());
				Assert.Contains("Goal/Text: " + after + "\n", (string)session.Show());
				StartTests.run(session, "quit");
			});
			// The levels' pool holds row and column breakers, each dropped in the colour of the piece it replaces.
			Assert.Equal(loot, Regex.Matches(log, "Dropping loot: [a-z]+_(row|column)_breaker").Count);
		}

		[Fact]
		public void DualAlternatorsStepOnEachSwapAndDropNothingBrokenInTheirPenaltyState()
		{
			string log = TrackLevelTests.logOf(() =>
			{
				dynamic session = ChestTests.playNextLevel(WorldTests.FirstParkDone, 12);
				StartTests.run(session, "swap 0 5 0 4");
				Assert.Contains("alternators: 3,3 DUAL_ALT_PENALTY, 3,5 DUAL_ALT_PENALTY\n", (string)session.Show());
				StartTests.run(session, "swap 0 3 1 3");
				Assert.Contains("alternators: 3,3 DUAL_ALT_REWARD, 3,5 DUAL_ALT_REWARD\n", (string)session.Show());
				// A third swap steps them to their penalty state again, and a match beside both breaks them there.
				StartTests.run(session, "swap 0 2 0 3", "swap 4 5 4 6", "frames 60");
				Assert.Contains("Goal/Text: \n", (string)session.Show());
				StartTests.run(session, "quit");
			});
			Assert.DoesNotContain("Dropping loot", log);
		}
	}
}
