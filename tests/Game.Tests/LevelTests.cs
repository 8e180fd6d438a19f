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
		// A new player at level 1, played: the intro's park closed, the pre-game menu's Play.
		private static dynamic levelOne()
		{
			dynamic session = start(Directory.CreateTempSubdirectory().FullName);
			run(session, "tap PlayButton", "frames 300", "tap CloseButton", "frames 200", "tap PlayButton", "frames 300");
			return session;
		}

		[Fact]
		public void LevelStartReachesPlay()
		{
			dynamic session = levelOne();
			Assert.Contains("board 7x7, AWAITING_MOVE, PLAY_BOARD", (string)session.Show());
			run(session, "quit");
		}
	}
}
