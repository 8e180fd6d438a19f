using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A swap the board can suggest: from Source to Destination, with the cells to highlight and how
/// good the swap is.
/// </summary>
public class Hint
{
    /// <summary>
    /// Higher values are better swaps; INVALID is below every real hint.
    /// </summary>
    public enum HintPriority
    {
        INVALID,
        RANDOM_MATCH,
        LINE_MATCH,
        BUTTERFLY_MATCH,
        BOMB_MATCH,
        RAINBOW_MATCH,
        POWERUP_COMBINE
    }

    public int SourceX;
    public int SourceY;
    public int DestinationX;
    public int DestinationY;
    public HintPriority Priority;
    public List<Vector2Int> HighlightCoordinates;

    public Hint(List<Vector2Int> highlight, List<BlockTypes> triggeringTypes, HintPriority priority, int sourceX, int sourceY, int destinationX, int destinationY)
    {
        HighlightCoordinates = highlight;
        Priority = priority;
        SourceX = sourceX;
        SourceY = sourceY;
        DestinationX = destinationX;
        DestinationY = destinationY;
    }

    /// <summary>
    /// The cells are read now, while the blocks still sit where the swap puts them.
    /// </summary>
    public Hint(List<BlockModel> blocks, List<BlockTypes> triggeringTypes, HintPriority priority, int sourceX, int sourceY, int destinationX, int destinationY)
        : this(Cells(blocks), triggeringTypes, priority, sourceX, sourceY, destinationX, destinationY)
    {
    }

    public Hint(MatchCombo combo, int sourceX, int sourceY, int destinationX, int destinationY)
        : this(Cells(combo.matches), new List<BlockTypes>(), PriorityOf(combo.type), sourceX, sourceY, destinationX, destinationY)
    {
    }

    /// <summary>
    /// Positive when a is the better priority, negative when b is, 0 when equal.
    /// </summary>
    public static int Compare(HintPriority a, HintPriority b)
    {
        return (int)a - (int)b;
    }

    private static List<Vector2Int> Cells(List<BlockModel> blocks)
    {
        List<Vector2Int> cells = new List<Vector2Int>(blocks.Count);
        for (int i = 0; i < blocks.Count; i++)
        {
            cells.Add(new Vector2Int(blocks[i].X, blocks[i].Y));
        }
        return cells;
    }

    private static HintPriority PriorityOf(MatchCombo.MatchTypes type)
    {
        switch (type)
        {
            case MatchCombo.MatchTypes.MATCH_4_ROW:
            case MatchCombo.MatchTypes.MATCH_4_COLUMN:
                return HintPriority.LINE_MATCH;
            case MatchCombo.MatchTypes.MATCH_4_SQUARE:
                return HintPriority.BUTTERFLY_MATCH;
            case MatchCombo.MatchTypes.MATCH_L:
            case MatchCombo.MatchTypes.MATCH_T:
                return HintPriority.BOMB_MATCH;
            case MatchCombo.MatchTypes.MATCH_5:
            case MatchCombo.MatchTypes.MATCH_6_7:
                return HintPriority.RAINBOW_MATCH;
            default:
                return HintPriority.RANDOM_MATCH;
        }
    }
}
