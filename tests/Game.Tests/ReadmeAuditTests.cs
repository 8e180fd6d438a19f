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
