namespace Game.Tests
{
	// Inside the namespace, so Xunit's Assert wins over the game's own global Assert.
	using System.IO;
	using Xunit;

	/// <summary>
	/// The gs runtime hands the server's answers on at a later frame, as a network client does, so what the game
	/// does after asking runs before the answer comes.
	/// </summary>
	public class ServerAnswerTests
	{
		[Fact]
		public void TheTeamChallengesBadgeShowsTheClansRankOnceTheLeaderboardAnswers()
		{
			// The badge asks for the match's leaderboard and then clears its rank; the answer fills it.
			dynamic session = EventTests.startAtLevelThree(Directory.CreateTempSubdirectory().FullName, EventTests.ParkDoneState);
			StartTests.run(session, "tap ClanButton", "frames 100", "tap ClanListElement(Clone)", "frames 100", "tap RequestJoinButton", "frames 300");
			Assert.Contains("EventBadges/TeamCollectionEventBadge(Clone)/Rank: 1", (string)session.Show());
			StartTests.run(session, "quit");
		}
	}
}
