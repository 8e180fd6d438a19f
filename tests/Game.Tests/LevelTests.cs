namespace Game.Tests
{
	using System.IO;
	using Xunit;
	using static StartTests;

	/// <summary>
	/// A level's own jobs as a player reaches them from the start: the start sequence, pause, boosters, more moves and
	/// retry. Each runs the host's Session as StartTests does.
	/// </summary>
	public class LevelTests
	{
		// Swaps on level 1 (seed 1) that spend its 20 moves without meeting the goal.
		private const string OutOfMoves = "0 5 0 6,1 4 1 5,1 3 2 3,1 5 1 6,4 5 5 5,6 3 6 4,4 4 5 4,2 2 3 2,0 4 1 4,3 3 4 3,0 3 1 3,0 3 1 3,1 5 1 6,1 3 1 4,1 5 2 5,3 5 3 6,1 4 2 4,1 5 1 6,2 5 2 6,6 0 6 1";

		// The same, after three boosters bought (45 of the 50 starter coins) and the rocket used on (3, 3).
		private const string OutOfMovesAfterBoosters = "0 5 0 6,4 5 5 5,6 3 6 4,2 5 2 6,0 3 1 3,2 2 3 2,2 0 3 0,2 6 3 6,5 1 6 1,5 3 5 4,4 4 5 4,5 2 5 3,3 4 4 4,4 4 5 4,2 6 3 6,4 6 5 6,3 5 3 6,4 4 5 4,0 5 0 6,2 0 3 0";

		// A new player at level 1, played: the intro's park closed, the pre-game menu's Play.
		private static dynamic levelOne(out string data)
		{
			data = Directory.CreateTempSubdirectory().FullName;
			dynamic session = start(data);
			run(session, "tap PlayButton", "frames 300", "tap CloseButton", "frames 200", "tap PlayButton", "frames 300");
			return session;
		}

		private static void outOfMoves(dynamic session, string swaps = OutOfMoves)
		{
			foreach (string swap in swaps.Split(','))
				run(session, "swap " + swap);
			run(session, "frames 100");
		}

		private static string saved(string data, string file) => File.ReadAllText(Path.Combine(data, file));

		[Fact]
		public void LevelStartReachesPlay()
		{
			dynamic session = levelOne(out _);
			Assert.Contains("board 7x7, AWAITING_MOVE, PLAY_BOARD", (string)session.Show());
			run(session, "quit");
		}

		[Fact]
		public void TwoSwapsThatMatchNothingBringTheCoaching()
		{
			dynamic session = levelOne(out _);
			run(session, "swap 0 0 0 1", "swap 0 0 0 1", "frames 30");
			Assert.Contains("[ForceTutSeq]", (string)session.Show());
			run(session, "tap ContinueButton");
			Assert.DoesNotContain("[ForceTutSeq]", (string)session.Show());
			run(session, "quit");
		}

		[Fact]
		public void PauseResumesAndQuitSpendsTheLife()
		{
			dynamic session = levelOne(out string data);
			run(session, "tap PauseButton", "toggle SoundToggle");
			Assert.Contains("<SoundToggle> on", (string)session.Show());
			run(session, "tap CloseButton", "frames 30");
			Assert.DoesNotContain("[SettingsInGameMenu]", (string)session.Show());
			run(session, "tap PauseButton", "tap QuitButton", "tap QuitButton", "frames 300");
			Assert.Contains("map: levels 1-20, playable: 1\n", ((string)session.Show()).Replace("\r", ""));
			// Five lives at the start; the level took one and a quit gives none back.
			Assert.Contains("\"lives\":[\"s\",\"4\"]", saved(data, "PlayerPrefs.json"));
			run(session, "quit");
		}

		[Fact]
		public void ContinueSpendsCoinsForMoves()
		{
			dynamic session = levelOne(out string data);
			outOfMoves(session);
			Assert.Contains("Coins: 50", (string)session.Show());
			run(session, "tap ContinueButton", "frames 100");
			string screen = session.Show();
			Assert.DoesNotContain("[OutOfMovesMenu]", screen);
			Assert.Contains("MovesPanel/MainPanel/Text: 5", screen);
			Assert.Contains("\"hardCurrency\":{\"free\":40", saved(data, "gs/LocalState.json"));
			run(session, "quit");
		}

		[Fact]
		public void ContinueWithoutTheCoinsLeadsToTheStore()
		{
			dynamic session = levelOne(out _);
			run(session, "toggle Cross", "tap BuyButton", "frames 100", "toggle Rainbow", "tap BuyButton", "frames 100",
				"toggle Rocket", "tap BuyButton", "frames 100", "toggle Rocket", "touch 3 3", "frames 60");
			outOfMoves(session, OutOfMovesAfterBoosters);
			Assert.Contains("Coins: 5", (string)session.Show());
			run(session, "tap ContinueButton", "frames 100");
			string screen = session.Show();
			Assert.Contains("[StoreMenu]", screen);
			Assert.Contains("MovesPanel/MainPanel/Text: 0", screen);
			run(session, "quit");
		}

		[Fact]
		public void RetryPlaysTheLevelAgain()
		{
			dynamic session = levelOne(out _);
			outOfMoves(session);
			run(session, "tap CloseButton", "frames 200");
			Assert.Contains("[ReplayMenu]", (string)session.Show());
			run(session, "tap RetryButton", "frames 300");
			string screen = session.Show();
			Assert.Contains("MovesPanel/MainPanel/Text: 20", screen);
			Assert.Contains("board 7x7, AWAITING_MOVE, PLAY_BOARD", screen);
			run(session, "quit");
		}

		[Fact]
		public void BoosterBoughtWithCoinsIsUsedOnTheBoard()
		{
			dynamic session = levelOne(out string data);
			run(session, "toggle Rocket");
			Assert.Contains("[PowerupPurchaseMenu]", (string)session.Show());
			run(session, "tap BuyButton", "frames 100");
			Assert.Contains("Rocket/Amount: 1", (string)session.Show());
			Assert.Contains("\"hardCurrency\":{\"free\":40", saved(data, "gs/LocalState.json"));
			run(session, "toggle Rocket", "touch 3 3", "frames 60");
			Assert.Contains("board 7x7, AWAITING_MOVE, PLAY_BOARD", (string)session.Show());
			Assert.Contains("\"boosters_lifetime\":{\"rocket\":{\"used\":1}", saved(data, "gs/LocalState.json"));
			run(session, "quit");
		}

		[Fact]
		public void AStreakWonOnTheMapBringsItsItemsToTheNextLevelsStart()
		{
			// The first park's saved game with level 9 the last won (as HudTests' level-node chest).
			string data = Directory.CreateTempSubdirectory().FullName;
			Directory.CreateDirectory(Path.Combine(data, "gs"));
			File.WriteAllText(Path.Combine(data, "gs", "LocalState.json"), WorldTests.FirstParkDone
				.Replace("\"progress\":{\"1\":20},\"maxLevel\":20,\"currentLevel\":21", "\"progress\":{\"1\":9},\"maxLevel\":9,\"currentLevel\":10"));
			dynamic session = start(data);
			run(session, "tap PlayButton", "frames 300", "tap PlayButton", "tap PlayButton", "frames 300",
				"swap 0 2 1 2", "swap 1 0 1 1", "swap 2 3 2 4", "swap 3 3 4 3", "swap 4 0 5 0", "swap 4 4 5 4", "swap 3 3 3 4", "swap 0 0 1 0", "swap 4 4 5 4",
				"swap 0 4 1 4", "swap 1 3 2 3", "swap 0 3 1 3", "swap 1 3 2 3", "swap 0 5 1 5", "swap 2 5 3 5", "frames 300");
			Assert.Contains("[PostgameMenu]", (string)session.Show());
			run(session, "quit");
			// Level 10 won (its spawner's two hippos broken), a streak of one: the lion's first tier, an extra move, comes onto level 11's board.
			session = start(data);
			run(session, "tap PlayButton", "frames 300", "tap PlayButton", "frames 100", "tap PlayButton", "frames 400");
			string screen = session.Show();
			Assert.Contains("Level 11", screen);
			Assert.Contains("MovesPanel/MainPanel/Text: 26", screen);
			Assert.Contains("AWAITING_MOVE, PLAY_BOARD", screen);
			run(session, "quit");
		}
	}
}
