namespace Game.Tests
{
	// Inside the namespace, so Xunit's Assert wins over the game's own global Assert.
	using System;
	using System.IO;
	using Xunit;

	/// <summary>
	/// The content event played to its end, and the team challenge of a player who starts in a clan.
	/// </summary>
	public class LiveEventTests
	{
		[Fact]
		public void TheContentEventsLevelsWonMoveItsProgressOnItsMapUntilTheEventIsDone()
		{
			// The event's first level won.
			string state = EventTests.IntrosSeenState.Replace("\"first_launch\":1,", "\"first_launch\":1,\"content_content_1_1796083200\":2,");
			dynamic session = EventTests.startAtLevelThree(Directory.CreateTempSubdirectory().FullName, state);
			// The map closed, its badge is back on the map's HUD and opens it again.
			StartTests.run(session, "tap ContentBadgeButton", "frames 100", "tap CloseButton", "frames 100");
			Assert.Contains("(ContentBadgeButton)", (string)session.Show());
			StartTests.run(session, "tap ContentBadgeButton", "frames 100", "tap LevelNode(Clone)#2", "frames 100");
			EventTests.winLevelThree(session, false);
			// Back on the event's map, its next level is the one to play; its menu shows the event's progress.
			StartTests.run(session, "tap LevelNode(Clone)#3", "frames 100");
			string screen = session.Show();
			Assert.Contains("EventGuide/Level2/Check: done", screen);
			Assert.Contains("EventGuide/Level3/LevelNum: 3", screen);
			EventTests.winLevelThree(session, false);
			Assert.Contains("Message: Congrats, you have completed this event!", (string)session.Show());
			StartTests.run(session, "tap OkayButton", "frames 100");
			// Its badge is gone; the map's HUD, hidden by the level's Play, is back with Play and the other badges.
			screen = session.Show();
			Assert.DoesNotContain("(ContentBadgeButton)", screen);
			Assert.Contains("(PlayButton) 3", screen);
			Assert.Contains("(ProgressionBadgeButton)", screen);
			StartTests.run(session, "quit");
		}

		[Fact]
		public void AClanMemberStartingInTheClanGetsItsChallengeAndCollectsTheEndedOnesClanAndPlayerRewards()
		{
			string data = Directory.CreateTempSubdirectory().FullName;
			dynamic session = EventTests.startAtLevelThree(data, EventTests.ParkDoneState);
			StartTests.run(session, "tap ClanButton", "frames 100", "tap ClanListElement(Clone)", "frames 100", "tap RequestJoinButton", "frames 300", "quit");
			// Started again in the clan, with no challenge kept on the device (as after a reinstall): the server's comes.
			File.Delete(Path.Combine(data, "gs", "AsyncOpChallengeManager.json"));
			session = StartTests.start(data);
			StartTests.run(session, "tap PlayButton", "frames 300");
			Assert.Contains("(TeamCollectionBadgeButton)", (string)session.Show());
			// The badge's intro closed, the map's nodes take taps again.
			StartTests.run(session, "tap TeamCollectionBadgeButton", "frames 100", "tap CloseButton", "frames 100", "tap level_3", "frames 100");
			Assert.Contains("Portrait/LevelLabel: Level 03", (string)session.Show());
			StartTests.run(session, "quit");

			// The tester's saved challenges: last week's, taken part in and ended, and this week's.
			string dir = AppContext.BaseDirectory;
			while (!File.Exists(Path.Combine(dir, "host", "Saves", "TeamChallengeEnded.json")))
			{
				dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
			}
			File.Copy(Path.Combine(dir, "host", "Saves", "TeamChallengeEnded.json"), Path.Combine(data, "gs", "AsyncOpChallengeManager.json"), true);
			session = StartTests.start(data);
			StartTests.run(session, "tap PlayButton", "frames 300", "tap EventCompletePopup/ChestButton", "frames 100");
			string screen = session.Show();
			// The clan's first place and the player's share, collected from the server.
			Assert.Contains("Rewards2/Reward1/Amount: 50", screen);
			Assert.Contains("Rewards2/Reward2/Amount: 5", screen);
			StartTests.run(session, "tap OkayButton", "frames 100");
			Assert.Contains("(TeamCollectionBadgeButton)", (string)session.Show());
			StartTests.run(session, "quit");
		}
	}
}
