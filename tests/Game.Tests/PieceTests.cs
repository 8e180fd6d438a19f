namespace Game.Tests
{
	// Inside the namespace, so Xunit's Assert wins over the game's own global Assert.
	using System.Linq;
	using Xunit;

	/// <summary>
	/// The pieces whose views hold their own models (vine, popsicle, dual alternator, lava cake, zoom cloud, small snake),
	/// each in the first-track level that ships it, played from the map as a tester would: its goal, the first the HUD
	/// shows, counts the piece broken or collected as its model says.
	/// </summary>
	public class PieceTests
	{
		[Theory]
		// A popsicle under ice (2x1) is collected once both its tiles are free of ice.
		[InlineData(4, "1", "", "swap 2 3 3 3")]
		// A vine breaks from a match beside it (it spreads over the waffles meanwhile).
		[InlineData(5, "2", "1", "swap 2 2 2 1")]
		// Two dual alternators break from one match beside both.
		[InlineData(13, "2", "", "swap 4 5 4 6")]
		// A lava cake (2x2) takes three hits.
		[InlineData(14, "3", "", "swap 3 1 4 1", "swap 3 2 4 2", "swap 1 1 2 1", "swap 0 1 1 1")]
		// A zoom cloud slides away every third move, laying cover on the tiles it passes, and breaks from a match beside it.
		[InlineData(16, "1", "", "swap 0 3 1 3", "swap 5 5 5 6", "swap 2 4 3 4", "swap 3 4 4 4", "swap 5 4 5 5", "swap 3 0 3 1", "swap 3 3 3 4")]
		// A small snake (three tiles in a line) takes three hits.
		[InlineData(18, "3", "", "swap 5 5 6 5", "swap 5 2 5 3")]
		public void PieceIsBrokenAsItsModelSays(int level, string before, string after, params string[] swaps)
		{
			dynamic session = StartTests.start(TrackLevelTests.savedGame());
			StartTests.run(session, "tap PlayButton", "frames 300", "tap level_" + level, "frames 100", "tap PlayButton", "frames 300");
			Assert.Contains("Goal/Text: " + before + "\n", (string)session.Show());
			StartTests.run(session, swaps.Concat(new[] { "frames 60" }).ToArray());
			Assert.Contains("Goal/Text: " + after + "\n", (string)session.Show());
			StartTests.run(session, "quit");
		}
	}
}
