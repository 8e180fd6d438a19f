/// <summary>
/// Five app settings whose lower-case names come back unchanged from ToString().
/// </summary>
public enum AppConfigType
{
	game_music,
	game_sound,
	game_push_notifications,
	orientation,
	game_speed
}
