using UnityEngine;

/// <summary>
/// Names and values shared across the game.
/// </summary>
public static class GameConst
{
	/// <summary>
	/// Appended to a world map object name to get its asset name.
	/// </summary>
	public const string WORLD_MAP_EXT = ".prefab";

	/// <summary>
	/// Appended to a park or track name to get the asset name of its world map.
	/// </summary>
	public const string WORLD_MAP_SUFFIX_EXT = "_WorldMap.prefab";

	/// <summary>
	/// Appended to an animal name to get the asset name of its story pages.
	/// </summary>
	public const string STORY_SUFFIX = "_Story.prefab";

	public const string MATERIAL_MAIN_TEX_PROPERTY = "_MainTex";

	/// <summary>
	/// How far in front of the board's Foreground2 layer combo effects are drawn.
	/// </summary>
	public const float COMBO_EFFECTS_OFFSET = 0.1f;

	/// <summary>
	/// How long the hare celebrates before the game completes.
	/// </summary>
	public const float HARE_CELEB_TIME_SECONDS = 2f;

	public static readonly Color COLOR_TOKEN_SILVER = new Color(0.75f, 0.75f, 0.8f, 1f);
	public static readonly Color COLOR_TOKEN_BRONZE = new Color(0.8f, 0.5f, 0.2f, 1f);
}
