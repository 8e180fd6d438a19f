/// <summary>
/// Five ranks numbered 0 (Leader) to 4 (Recruit); the default is Leader.
/// </summary>
public enum ClanRank
{
	Leader,
	Master,
	Admin,
	Member,
	Recruit
}
