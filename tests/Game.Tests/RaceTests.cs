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

		[Fact]
		public void ARivalWhosePatternHasNoStepLeavesNoTurnsToCount()
		{
			// Level 12 with a rival whose pattern has no step: the level's start counts the race's moves from that pattern,
			// and a rival that never steps has no turns to its goal to count.
			UnityEngine.EngineHost.Reset();
			BoardTests.addPieces();
			BoardTests.addPiece(GameResourceManager.instance, "any_shoe", new ShoeBreakerModel());
			BoardTests.addPiece(GameResourceManager.instance, "companion", new BlockModel(BlockColors.NONE, BlockTypes.COMPANION));
			BoardTests.addPiece(GameResourceManager.instance, "rival", new BlockModel(BlockColors.NONE, BlockTypes.RIVAL));
			LevelDefinition level = JsonLoadingUtil.LoadLevelFromJson(new ResourceLevel(LevelConfig.GetLevelName(12), false).GetJson());
			level.MovePattern = "00";
			InGameModel game = new InGameModel();
			Assert.True(System.Threading.Tasks.Task.Run(() => game.InitFromBoardModel(level.BoardModel, level)).Wait(10000), "the level's start never ends");
			Assert.Equal(BoardModel.CompanionMode.RACE, game.MyBoardModel.MyCompanionMode);
			Assert.Equal(0, game.MyMovesModel.MovesLeft);
		}
	}
}
