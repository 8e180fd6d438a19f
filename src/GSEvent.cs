/// <summary>
/// Game events sent to the game services with M3AClient.FireEvent.
/// </summary>
public static class GSEvent
{
	public const string MAP_READY = "map_ready";
	public const string PLAY_SCREEN = "play_screen";
}
