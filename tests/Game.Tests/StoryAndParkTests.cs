namespace Game.Tests
{
	// Inside the namespace, so Xunit's Assert wins over the game's own global Assert.
	using System.IO;
	using Xunit;

	/// <summary>
	/// The intro story's skip and the park's screens that a player reaches through the host's Session.
	/// </summary>
	public class StoryAndParkTests
	{
		[Fact]
		public void ADoubleTapDuringTheIntroVideoSkipsItToThePark()
		{
			dynamic session = StartTests.start(Directory.CreateTempSubdirectory().FullName);
			session.TapFrames = 1;
			// A second into the five-second video, a double tap ends it; the leaves take it away.
			StartTests.run(session, "tap PlayButton", "frames 30");
			Assert.NotNull(ParkScreenTests.find(session, "Fullscreen(Clone)"));
			StartTests.run(session, "doubletap", "frames 45");
			Assert.Null(ParkScreenTests.find(session, "Fullscreen(Clone)"));
			StartTests.run(session, "frames 200");
			Assert.Contains("[SafariParkMenu]", (string)session.Show());
			StartTests.run(session, "quit");
		}
	}
}
