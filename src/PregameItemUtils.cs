using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Names and jump timing for pregame items.
/// </summary>
public static class PregameItemUtils
{
    /// <summary>
    /// The icon sprite of the item, e.g. "pregame_bomb"; in race mode extra moves show as the
    /// freeze-hare icon. Empty for None.
    /// </summary>
    public static string ToSpriteName(PregameItemType item, int count, bool isRaceMode = false)
    {
        if (item == PregameItemType.None)
        {
            return string.Empty;
        }
        if (isRaceMode && item == PregameItemType.PregameMoves)
        {
            item = PregameItemType.PregameFreezeHare;
        }
        return "pregame_" + item.ToString().Replace("Pregame", string.Empty).ToLower();
    }

    /// <summary>
    /// The item's localized name, with the count in front when there is more than one.
    /// </summary>
    public static string ToItemTitle(PregameItemType item, int count)
    {
        string title = Localizer.Key("item_" + item.ToString().ToLower());
        return count > 1 ? count + " " + title : title;
    }

    /// <summary>
    /// The delay plus the time of every hop.
    /// </summary>
    public static float GetJumpPathDuration(List<BoardModel.BoosterRainbowJumpData> jumps, float initialDelay)
    {
        float duration = initialDelay;
        if (jumps != null)
        {
            for (int i = 0; i < jumps.Count; i++)
            {
                duration += jumps[i].jumpDuration;
            }
        }
        return duration;
    }

    /// <summary>
    /// Adds a hop from the path's last tile (the tile itself for the first hop) to the tile.
    /// Longer hops take longer and arc higher, as the rainbow booster's do.
    /// </summary>
    public static void AddJumpData(BoardModel board, JumpPath path, TileModel tile)
    {
        TileModel source = path.JumpDataList.Count > 0 ? path.JumpDataList[path.JumpDataList.Count - 1].destinationTile : tile;
        float distance = Vector2.Distance(new Vector2(source.X, source.Y), new Vector2(tile.X, tile.Y));
        float diagonal = Vector2.Distance(new Vector2(board.ActiveMinX, board.ActiveMinY), new Vector2(board.ActiveMaxX, board.ActiveMaxY));
        float normalized = diagonal > 0f ? distance / diagonal : 0f;

        BoardModel.BoosterRainbowJumpData jump = new BoardModel.BoosterRainbowJumpData();
        jump.sourceTile = source;
        jump.destinationTile = tile;
        jump.jumpDuration = 0.5f + GameConfig.instance.Board.BoosterRainbowMaxJumpDuration * normalized;
        jump.jumpHeight = 0.5f + GameConfig.instance.Board.BoosterRainbowMaxJumpHeight * normalized;
        jump.activationTiles = new List<TileModel> { tile };
        path.JumpDataList.Add(jump);
    }
}
