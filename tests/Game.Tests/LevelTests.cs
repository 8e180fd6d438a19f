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

		// A new player at level 1, played: the intro's park closed, the pre-game menu's Play.
		private static dynamic levelOne(out string data)
		{
			data = Directory.CreateTempSubdirectory().FullName;
			dynamic session = start(data);
			run(session, "tap PlayButton", "frames 300", "tap CloseButton", "frames 200", "tap PlayButton", "frames 300");
			return session;
		}

		private static void outOfMoves(dynamic session)
		{
			foreach (string swap in OutOfMoves.Split(','))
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
	}
}
