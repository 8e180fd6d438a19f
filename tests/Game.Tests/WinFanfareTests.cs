namespace Game.Tests
{
	// Inside the namespace, so Xunit's Assert wins over the game's own global Assert.
	using System.IO;
	using System.Linq;
	using Xunit;

	/// <summary>
	/// A level's win fanfare, played as a user plays through the host's Session.
	/// </summary>
	public class WinFanfareTests
	{
		[Fact]
		public void SwapsTypedDuringTheWinFanfareAreNotTaken()
		{
			// The same game (the engine's random numbers start from the same seed), with swaps typed during the
			// fanfare or not: the moves left fire as rockets either way, and the score is the same.
			Assert.Equal(winLevelOne(0), winLevelOne(6));
		}

		// Level 1 won by a new player, with swaps typed while the moves left fire; the post-game menu's score.
		private static string winLevelOne(int swapsDuringFanfare)
		{
			dynamic session = StartTests.start(Directory.CreateTempSubdirectory().FullName);
			StartTests.run(session, "tap PlayButton", "frames 300", "tap CloseButton", "frames 200", "tap PlayButton", "frames 200");
			string screen = session.Show();
			for (int i = 0, after = 0; i < 30 && screen.Contains("board ") && after <= swapsDuringFanfare; i++)
			{
				int[] swap = StartTests.findSwap(screen);
				if (screen.Contains("Goal/Text: \n")) after++;
				if (swap == null || after > swapsDuringFanfare) break;
				StartTests.run(session, string.Format("swap {0} {1} {2} {3}", swap[0], swap[1], swap[2], swap[3]), "frames 5");
				screen = session.Show();
			}
			StartTests.run(session, "frames 600");
			screen = session.Show();
			StartTests.run(session, "quit");
			Assert.Contains("[PostgameMenu]", screen);
			return screen.Split('\n').First(l => l.Contains("Score"));
		}
	}
}
