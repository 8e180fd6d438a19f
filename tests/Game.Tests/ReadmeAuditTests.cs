namespace Game.Tests
{
	// Inside the namespace, so Xunit's Assert wins over the game's own global Assert.
	using System;
	using System.IO;
	using Xunit;

	/// <summary>
	/// The README's ways to its jobs, where following one as written met a fault: each from the tester's saved game
	/// through the host's Session.
	/// </summary>
	public class ReadmeAuditTests
	{
		[Fact]
		public void PastTheWinStreakLevelTheGiraffesIntroGoesOnToPickingAFavourite()
		{
			// The first park done and the giraffe unlocked (as a player who did its last task has it): the win-streak
			// intro shows the giraffe's streak, whose tiers must be there for its Continue to go on.
			string data = saved("FirstParkDone.json");
			string state = Path.Combine(data, "gs", "LocalState.json");
			File.WriteAllText(state, File.ReadAllText(state).Replace("\"favoriteCreature\"", "\"animals\":{\"animalGiraffe\":true},\"favoriteCreature\""));
			dynamic session = StartTests.start(data);
			StartTests.run(session, "tap PlayButton", "frames 300", "tap CloseButton", "frames 100");
			Assert.Contains("[WinStreakTutorial-Intro]", (string)session.Show());
			StartTests.run(session, "tap ContinueButton", "frames 120");
			Assert.Contains("[WinStreakTutorial-SelectAnimal]", (string)session.Show());
			StartTests.run(session, "quit");
		}

		[Fact]
		public void AnEndOfContentRoundGivenUpOnItsSecondBoardLeavesNoOutOfMovesMenuBehind()
		{
			// The event's round from the tester's save: the turtle's path end brings a second board, out of moves Close.
			dynamic session = StartTests.start(saved("EndOfContent.json"));
			StartTests.run(session, "tap PlayButton", "frames 300", "tap CloseButton", "frames 200", "tap TapButton", "frames 100",
				"tap EndOfContentBadgeButton", "frames 100", "tap EndOfContentPreGameMenu/PregameBottom/PlayButton", "frames 300",
				"tap ContinueButton", "frames 100");
			string screen = session.Show();
			for (int i = 0; i < 40 && !screen.Contains("[OutOfMovesMenu]"); i++)
			{
				int[] swap = StartTests.findSwap(screen);
				StartTests.run(session, screen.Contains("AWAITING_MOVE") ? string.Format("swap {0} {1} {2} {3}", swap[0], swap[1], swap[2], swap[3]) : "frames 100");
				screen = session.Show();
			}
			StartTests.run(session, "tap CloseButton", "frames 300");
			screen = session.Show();
			Assert.Contains("[EndOfContentPreGameMenu]", screen);
			Assert.DoesNotContain("[OutOfMovesMenu]", screen);
			StartTests.run(session, "quit");
		}

		// A new data folder holding the tester's saved game of that name from host/Saves.
		private static string saved(string name)
		{
			string dir = AppContext.BaseDirectory;
			while (!File.Exists(Path.Combine(dir, "host", "Saves", name)))
			{
				dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
			}
			string data = Directory.CreateTempSubdirectory().FullName;
			Directory.CreateDirectory(Path.Combine(data, "gs"));
			File.Copy(Path.Combine(dir, "host", "Saves", name), Path.Combine(data, "gs", "LocalState.json"));
			return data;
		}
	}
}
