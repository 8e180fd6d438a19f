/// <summary>
/// A player as a member of a clan (or asking to join one, with no ClanID): rank, when they joined
/// and the gifts they gave.
/// </summary>
public class ClanPlayerModel : PlayerModel
{
	public ClanPlayerModel(string clanId, string id) : base(id)
	{
		ClanID = clanId;
	}

	public string ClanID;
	public ClanRank? Rank;
	public bool Active;
	public long JoinedTime;
	public int GiftsGiven;

	/// <summary>
	/// Leaders and masters change the clan's settings.
	/// </summary>
	public bool CanManageClan
	{
		get { return Rank.HasValue && Rank.Value <= ClanRank.Master; }
	}

	/// <summary>
	/// Admins and above accept, kick and promote players.
	/// </summary>
	public bool CanManagePlayers
	{
		get { return Rank.HasValue && Rank.Value <= ClanRank.Admin; }
	}
}
