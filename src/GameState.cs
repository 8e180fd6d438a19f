/// <summary>
/// Top-level game states; LIMBO comes first, so it is the default value 0.
/// </summary>
public enum GameState
{
	LIMBO,
	TITLE,
	WORLD,
	BOARD,
	SAFARI,
	SOCIALPANEL,
	STARTER,
	WARNING,
    CONTENT_EVENT,
    SAFARIFAVORITE,
    SHOWING_NODE_CHEST,
	PREGAME,
	SAFARISIGN,
	TOTEM
}
