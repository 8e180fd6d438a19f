/// <summary>
/// Which HUD parts are shown: none, top, bottom or all, with NONE as default.
/// </summary>
public enum HUDState
{
	NONE,
	TOP,
	BOTTOM,
	ALL
}
