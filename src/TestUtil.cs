using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Utility that can be used to create scripted test scenarios.
/// </summary>
public static class TestUtil
{
    /// <summary>
    /// Column, row and X footprints reach offsets -10..10 from the centre, so on larger boards any
    /// cells beyond this are left out of the expected set.
    /// </summary>
    public const int DISTANCE_LIMIT = 10;

    /// <summary>
    /// Places a new match piece in block.
    /// </summary>
    public static BlockModel CreateMatchBlock(BoardModel board, int x, int y, BlockColors c, BlockTypes t)
    {
        BlockModel block = null;
        if (board != null)
        {
            block = new         BlockModel();
            block.Color =       c;
            block.Type =        t;
            TileModel location = board.GetActiveTile(x, y);
            if (location != null)
                location.AddBlock(block, false, false);
        }
        // With a null board this is null. If the tile is missing, the block is returned without
        // being placed.
        return block;
    }

    /// <summary>
    /// Creates a block using the GameResourceManager, which can pull existing
    /// data from the settings table.
    /// </summary>
    public static BlockModel CreateBlockFromName(BoardModel board, int x, int y, string blockname)
    {
        BlockModel block = GameResourceManager.instance.GetBlockModel(blockname);
        if(board != null)
        {
            TileModel location = board.GetTile(x, y);
            if(location != null)
                location.AddBlock(block, false, false);
        }
        return block;
    }


    /// <summary>
    /// Creates a stable area that will not resolve in a perfect game.
    /// </summary>
    /// <param name="board"> BoardModel to place this area on</param>
    /// <param name="min"> Bottom (x,y) coordinate for the area </param>
    /// <param name="max"> Top (x,y) coordinate for the area </param>
    /// <param name="colors"> List of colors to use (must include at least 2) </param>
    public static void CreateStableColorArea(BoardModel board, Vector2Int min, Vector2Int max, BlockColors[] colors)
    {
        // A null colour array places nothing.
        if (colors != null)
        {
            Assert.That(colors.Length > 1, "Cannot create a stable area with a single color!");
            int colorIndex = 0;
            // Max is exclusive on both axes. The colour index runs up each column, and each column
            // starts one colour later than the one before. With two colours and height 3, columns read A,B,A then B,A,B.
            for (int x = min.x; x < max.x; x++)
            {
                colorIndex = (x - min.x) % colors.Length;
                for (int y = min.y; y < max.y; y++)
                {
                    CreateMatchBlock(board, x, y, colors[colorIndex], BlockTypes.MATCH);
                    colorIndex = (colorIndex + 1) % colors.Length;
                }
            }
        }
    }

    /// <summary>
    /// Generates a footprint as if the power up was a match object.
    /// </summary>
    public static List<Vector2Int> GenerateMatchObjectFootprint()
    {
        List<Vector2Int> result = new List<Vector2Int>();
        result.Add(new Vector2Int(0, 0));
        return result;
    }

    public static List<Vector2Int> GenerateColumnFootprint(int radius = 0)
    {
        List<Vector2Int> result = new List<Vector2Int>();
        for (int i = -radius; i <= radius; i++)
        {
            // Skipping j == 0 drops the whole centre row, not only the centre cell. For example,
            // radius 1 gives 3 columns × 20 = 60 offsets.
            for (int j = -TestUtil.DISTANCE_LIMIT; j <= TestUtil.DISTANCE_LIMIT; j++)
            {
                if (j != 0)
                {
                    result.Add(new Vector2Int(i, j));
                }
            }
        }
        return result;
    }

    public static List<Vector2Int> GenerateRowFootprint(int radius = 0)
    {
        List<Vector2Int> result = new List<Vector2Int>();
        for (int i = -radius; i <= radius; i++)
        {
            for (int j = -TestUtil.DISTANCE_LIMIT; j <= TestUtil.DISTANCE_LIMIT; j++)
            {
                if (j != 0)
                {
                    // Offsets are swapped into (j, i), so this is the column footprint turned
                    // sideways, and the centre column is left out.
                    result.Add(new Vector2Int(j, i));
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Generates an X-shaped marker relative to the center.
    /// </summary>
    public static List<Vector2Int> GenerateXBreakerFootprint()
    {
        List<Vector2Int> result = new List<Vector2Int>();
        for(int i = -TestUtil.DISTANCE_LIMIT; i <= TestUtil.DISTANCE_LIMIT; i++)
        {
            if (i != 0)
            {
                result.Add(new Vector2Int(i, i));
                // Pairs (i,i) and (-i,i) for the 20 non-zero i give 40 offsets, ten along each
                // diagonal arm.
                result.Add(new Vector2Int(-i, i));
            }
        }
        return result;
    }

    public static List<Vector2Int> GenerateBombFootprint(int radius = 1)
    {
        List<Vector2Int> result = new List<Vector2Int>();

        for (int i = -radius; i <= radius; i++)
        {
            for (int j = -radius; j <= radius; j++)
            {
                // The centre is left out, so radius 1 gives 8 offsets and radius 2 gives 24.
                if (i != 0 || j != 0)
                {
                    result.Add(new Vector2Int(i, j));
                }
            }
        }

        return result;
    }

    public static bool DoesListContainSublist(List<Vector2Int> list, List<Vector2Int> subList)
    {
        // A null or empty subList always counts as contained. Duplicates in subList are checked
        // only once.
        bool doesContain = true;
        if (subList != null)
        {
            foreach (Vector2Int testLocation in subList)
            {
                if (!list.Contains(testLocation))
                {
                    doesContain = false;
                    break;
                }
            }
        }
        return doesContain;
    }
    public static void PrintBoardOutcome(object sender, string subtestName, int boardWidth, int boardHeight, List<Vector2Int> expected, List<Vector2Int> detected)
    {
        string separator = GenerateRowSeparator(boardWidth);
        string columnSeparator = "|";

        string result = string.Empty;
        result += separator;
        result += "\n";
        // The top row is printed first, so y grows upward. O means found and expected, X found but
        // not expected, and ? expected but not found.
        for (int j = boardHeight - 1; j >= 0; j--)
        {
            result += columnSeparator;
            for (int i = 0; i < boardWidth; i++)
            {
                Vector2Int coordinate = new Vector2Int(i, j);
                if (detected.Contains(coordinate))
                {
                    if (expected.Contains(coordinate))
                    {
                        result += "O";
                    }
                    else
                    {
                        result += "X";
                    }
                }else if (expected.Contains(coordinate))
                {
                    result += "?";
                }
                else
                {
                    result += " ";
                }
                result += columnSeparator;
            }
            result += "\n";
            result += separator;
            result += "\n";
        }
        Log.Warning(sender, subtestName + ":\n" + result);
    }

    static string GenerateRowSeparator(int boardWidth)
    {
        // Width 3 gives " - - - ", seven characters, the same length as a row "|a|b|c|".
        string result = " ";
        for(int i = 0; i < boardWidth; i++)
        {
            result += "- ";
        }
        return result;
    }

    public static List<Vector2Int> TranslateLocationList(List<Vector2Int> originalLocations, Vector2Int offset)
    {
        // The original list is left unchanged.
        List<Vector2Int> newList = new List<Vector2Int>();
        foreach(Vector2Int location in originalLocations)
        {
            Vector2Int newLocation = offset + location;
            newList.Add(newLocation);
        }
        return newList;
    }
}
