/// <summary>
/// String identifiers for CRM content kinds: deep link, map badge, sale and more games.
/// </summary>
public static class CrmTypes
{
	public const string DeepLink = "deep_link";
	public const string MapBadge = "map_badge";
	public const string Sale = "sale";
	public const string MoreGames = "more_games";
}
