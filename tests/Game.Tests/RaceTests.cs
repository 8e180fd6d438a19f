namespace Game.Tests
{
	using Xunit;
	using static StartTests;

	/// <summary>
	/// The race (level 12) as a player reaches it from a saved game: the tortoise and the hare walk their paths, and the
	/// pieces they pass stay where the board has them.
	/// </summary>
	public class RaceTests
	{
		[Fact]
		public void APieceLeftOnTheTortoisesStartIsSwappedFromThere()
		{
			// The first park's saved game with level 11 the last won.
			dynamic session = WorldTests.start(WorldTests.FirstParkDone
				.Replace("\"progress\":{\"1\":20},\"maxLevel\":20,\"currentLevel\":21", "\"progress\":{\"1\":11},\"maxLevel\":11,\"currentLevel\":12"));
			run(session, "tap PlayButton", "frames 300", "tap PlayButton", "tap PlayButton", "frames 300",
				"swap 1 3 1 4", "swap 2 6 3 6", "swap 2 1 3 1", "swap 4 3 5 3", "swap 5 1 6 1", "swap 4 3 5 3", "swap 5 3 5 4", "swap 5 4 5 5",
				"swap 1 2 1 3");
			// The tortoise has walked from (0, 4) to (4, 4); the piece it passed on its start, swapped from there, lines up three.
			string before = session.Show();
			Assert.Contains("  4  Y  G  P  P  .", before);
			run(session, "swap 0 4 1 4");
			Assert.NotEqual(movesLine(before), movesLine(session.Show()));
			run(session, "quit");
		}
	}
}
