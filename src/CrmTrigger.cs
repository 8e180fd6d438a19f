/// <summary>
/// String constants naming CRM trigger points; the three names ending in an underscore are prefixes
/// rather than whole trigger names.
/// </summary>
public class CrmTrigger
{
	public const string GAME_LAUNCH = "game_launch";
	public const string OUT_OF_CURRENCY = "out_of_currency";
	public const string OUT_OF_LIVES = "out_of_lives";
	public const string MAP_READY = "map_ready";
	public const string GAME_END = "game_end";
	public const string PLAY_SCREEN = "play_screen";
	public const string BACK_TO_MAP = "back_to_map";
	public const string MAP_BADGE_CLICK_PREFIX = "map_badge_click_";
	public const string ROUND_WON_LEVEL_PREFIX = "round_won_level_";
	public const string ROUND_LOST_LEVEL_PREFIX = "round_lost_level_";
}
