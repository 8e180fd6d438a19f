using System.Collections.Generic;

/// <summary>
/// A clan as the game shows it: name, badge, motto, who may join and from where, and its members,
/// pending players and banned players by player id.
/// </summary>
public class ClanModel
{
	public ClanModel(string id)
	{
		UniqueID = id;
		ClanPlayers = new Dictionary<string, ClanPlayerModel>();
		PendingPlayers = new Dictionary<string, ClanPlayerModel>();
		Blacklist = new Dictionary<string, int>();
	}

	public string UniqueID;
	public string ClanName;
	// Name of the badge sprite (ClanUtils.LoadBadge).
	public string Badge;
	public string Motto;
	public ClanJoinPermission JoinPermissions;
	public ClanRegion Region;
	public string Language;
	public float AverageLevel;
	public long CreationTimeUTC;
	public Dictionary<string, ClanPlayerModel> ClanPlayers;
	public Dictionary<string, ClanPlayerModel> PendingPlayers;
	public Dictionary<string, int> Blacklist;

	public override string ToString()
	{
		return "[ClanModel UniqueID=" + UniqueID + ", ClanName=" + ClanName + ", Players=" + ClanPlayers.Count + "]";
	}
}
