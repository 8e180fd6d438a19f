/// <summary>
/// A friend who plays the game: their social profile and their game display data.
/// </summary>
public class SocialPlayer
{
	public SocialPlayer(SocialFriend socialFriend, PlayerData playerData)
	{
		MySocialFriend = socialFriend;
		MyPlayerData = playerData;
	}

	public SocialFriend MySocialFriend { get; private set; }
	public PlayerData MyPlayerData { get; private set; }
}
