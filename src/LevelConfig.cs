using System.Collections.Generic;

/// <summary>
/// Level numbers and names: level n of the map is the shipped level "1_n".
/// </summary>
public static class LevelConfig
{
    private const string WORLD_PREFIX = "1_";
    private static Dictionary<int, string> _levelTypes = new Dictionary<int, string>();

    public static string GetLevelName(int levelNumber)
    {
        return WORLD_PREFIX + levelNumber;
    }

    /// <summary>
    /// The number after the "_", or 0 for a name without one.
    /// </summary>
    public static int GetLevelNum(string levelName)
    {
        int number = 0;
        if (!string.IsNullOrEmpty(levelName))
        {
            string[] parts = levelName.Split('_');
            if (parts.Length > 1)
            {
                int.TryParse(parts[1], out number);
            }
        }
        return number;
    }

    /// <summary>
    /// The level's mode as LevelDefinition.GetLevelType names it ("order", "path", "race"...),
    /// read once from its file; "order" for a level that does not ship.
    /// </summary>
    public static string GetLevelType(int levelNumber)
    {
        string type;
        if (!_levelTypes.TryGetValue(levelNumber, out type))
        {
            type = "order";
            // Reading a level builds a BoardModel, which installs itself in BoardUtil; the board
            // in play is put back.
            BoardModel current = BoardUtil.BoardModel;
            LevelDefinition level = JsonLoadingUtil.LoadLevelFromJson(new ResourceLevel(GetLevelName(levelNumber), false).GetJson());
            BoardUtil.SetBoardModel(current);
            if (level != null)
            {
                type = level.GetLevelType();
            }
            _levelTypes[levelNumber] = type;
        }
        return type;
    }
}
