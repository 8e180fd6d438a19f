/// <summary>
/// Reads level text into a LevelDefinition.
/// </summary>
public static class JsonLoadingUtil
{
    /// <summary>
    /// Levels ship in the compact form that LevelDefinition.ToJson(true) writes. Null for no text.
    /// </summary>
    public static LevelDefinition LoadLevelFromJson(string json)
    {
        LevelDefinition level = null;
        if (!string.IsNullOrEmpty(json))
        {
            level = LevelDefinition.FromJson(json, true);
        }
        return level;
    }
}
