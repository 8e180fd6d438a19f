namespace Game.Tests
{
	// Inside the namespace, so Xunit's Assert wins over the game's own global Assert.
	using Xunit;

	/// <summary>
	/// The end-of-content events the server stand-in holds (stubs/GameServer/Events.json), for a player who has won the
	/// last shipped level (as host/Saves/EndOfContent.json).
	/// </summary>
	public class EndOfContentTests
	{
		// Level 21 won behind the gate, with a score of 12 in the event that has ended.
		private static readonly string LastLevelWon = WorldTests.FirstParkDone.Replace("\"giraffe_stage3\":true", "\"giraffe_stage3\":true,\"RnForest_A_Gate\":true")
			.Replace("\"progress\":{\"1\":20},\"maxLevel\":20", "\"progress\":{\"1\":21},\"maxLevel\":21").Replace("\"leaves\":30", "\"leaves\":10")
			.Replace("\"first_launch\":1,", "\"first_launch\":1,\"turtle_tracks_0Score\":12,");

		[Fact]
		public void TheEndedEventsRewardIsClaimedAndARoundOfTheRunningOneIsScored()
		{
			dynamic session = WorldTests.start(LastLevelWon);
			StartTests.run(session, "tap PlayButton", "frames 300");
			// The running event's intro, then the ended event's reward for second place (40, 12, 8).
			string screen = session.Show();
			Assert.Contains("[EndOfContentPreGameMenu]\n  Title: Congratulations", screen);
			// The intro is the info view, without the pre-game's content.
			Assert.DoesNotContain("Pregame/", screen);
			StartTests.run(session, "tap CloseButton", "frames 200");
			screen = session.Show();
			Assert.Contains("Subtitle: You placed 2!", screen);
			Assert.Contains("Balances/Coins: 30", screen);

			// The badge opens the event's pre-game; a round on its infinite path, its steps the score.
			StartTests.run(session, "tap TapButton", "frames 100", "tap EndOfContentBadgeButton", "frames 100",
				"tap EndOfContentPreGameMenu/PregameBottom/PlayButton", "frames 300", "tap ContinueButton", "frames 100");
			screen = session.Show();
			Assert.Contains("Portrait/ScorePanel/Score: 0", screen);
			// Swaps that match until out of moves (seed 1, the round's start rolling the lucky chest's odds); the turtle's two
			// steps to the trophy bring the next board and a move.
			StartTests.run(session, "swap 3 2 3 3", "swap 2 5 2 6", "swap 0 1 1 1", "swap 3 5 4 5", "swap 3 3 3 4", "frames 100", "swap 0 5 0 6",
				"swap 2 3 2 4", "swap 0 4 1 4", "swap 1 5 2 5", "swap 4 1 4 2", "swap 2 4 2 5", "swap 0 6 1 6", "swap 0 5 1 5", "swap 3 6 4 6", "swap 2 4 2 5");
			screen = session.Show();
			Assert.Contains("InfinitePath/Traveled: You traveled 2 steps!", screen);
			// Close leaves no second out-of-moves menu behind (each board of the path registers its handlers once).
			StartTests.run(session, "tap CloseButton", "frames 300");
			screen = session.Show();
			Assert.Contains("[EndOfContentPreGameMenu]", screen);
			Assert.DoesNotContain("[OutOfMovesMenu]", screen);
			// The score's answer, come after the menu opened, fills its leaderboard; the player's row (no name) shows the steps just sent.
			Assert.Contains("Leaderboard/List/Content/Row(Clone)/Name: Ravi", screen);
			Assert.Contains("Row(Clone)/Name: \n  Leaderboard/List/Content/Row(Clone)/Score: 2", screen);
			StartTests.run(session, "quit");
		}
	}
}
