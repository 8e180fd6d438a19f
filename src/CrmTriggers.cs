/// <summary>
/// String constants naming CRM triggers. Eight are complete names; the three PREFIX constants end
/// in an underscore so a suffix can follow, as round_won_level_ plus 12 gives round_won_level_12.
/// GAME_END's value is end_of_content, not a name like its own.
/// </summary>
public static class CrmTriggers
{
	public const string GAME_LAUNCH = "game_launch";
	public const string GAME_END = "end_of_content";
	public const string PLAY_SCREEN = "play_screen";
	public const string BACK_TO_MAP = "back_to_map";
	public const string OUT_OF_CURRENCY = "out_of_currency";
	public const string OUT_OF_LIVES = "out_of_lives";
	public const string MAP_READY = "map_ready";
	public const string MAP_SALE = "map_sale";
	public const string MAP_BADGE_CLICK_PREFIX = "map_badge_click_";
	public const string ROUND_WON_LEVEL_PREFIX = "round_won_level_";
	public const string ROUND_LOST_LEVEL_PREFIX = "round_lost_level_";
}
