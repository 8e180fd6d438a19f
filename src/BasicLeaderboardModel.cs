/// <summary>
/// One leaderboard entry: player, rank and score, plus NewScore, where any positive value marks a
/// pending higher score.
/// </summary>
public class BasicLeaderboardModel
{
    public int Rank;
    public int Score;
    public SocialPlayer Player;

    public int NewScore;


    public BasicLeaderboardModel(SocialPlayer player, int rank, int score)
    {
        Player = player;
        Score = score;
        Rank = rank;

        NewScore = 0;
    }

    public bool IsNewScore()
    {
        return NewScore > 0;
    }
}
