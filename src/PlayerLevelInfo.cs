using gs.data;

/// <summary>
/// One player's best score on a level, as the level leaderboards list it.
/// </summary>
public class PlayerLevelInfo
{
	public PlayerLevelInfo(string friendId, int highScore)
	{
		FriendId = friendId;
		HighScore = highScore;
	}

	public string FriendId { get; private set; }
	public int HighScore { get; private set; }

	/// <summary>
	/// The entry is the local player's own.
	/// </summary>
	public bool IsMyInfo
	{
		get { return FriendId != null && (FriendId == ServiceManager.M3AClient.ClientId || FriendId == ServiceManager.M3AClient.SocialId); }
	}

	/// <summary>
	/// A record with an "id" and a "score"; null without an id.
	/// </summary>
	public static PlayerLevelInfo FromObject(object obj)
	{
		return Data.Has<string>(obj, "id") ? new PlayerLevelInfo(Data.Get<string>(obj, "id"), Data.Opt(obj, "score", 0)) : null;
	}
}
