/// <summary>
/// One ranked leaderboard entry; the clan subclass copies an existing entry's fields and adds clan
/// data.
/// </summary>
public class ChallengeLeaderboardData
{
	public string Id;
	public int Rank;
	public long Score;
}

public class ClanLeaderboardData : ChallengeLeaderboardData
{
	public ClanModel ClanData;

	public ClanLeaderboardData() : base()
	{
	}

	public ClanLeaderboardData(ChallengeLeaderboardData leaderboardData, ClanModel clanData) : base()
	{
		Id = leaderboardData.Id;
		Rank = leaderboardData.Rank;
		Score = leaderboardData.Score;
		ClanData = clanData;
	}
}
