using System.Collections.Generic;

/// <summary>
/// One match found on the board: its shape, the blocks in it, and the piece where a power-up made
/// from it appears.
/// </summary>
public class MatchCombo
{
    /// <summary>
    /// Shapes of a match. NONE (0) is a plain line of three, which makes no power-up.
    /// </summary>
    public enum MatchTypes
    {
        NONE,
        MATCH_4_ROW,
        MATCH_4_COLUMN,
        MATCH_4_SQUARE,
        MATCH_L,
        MATCH_T,
        MATCH_5,
        MATCH_6_7,
        DROPDOWN
    }

    /// <summary>
    /// Sounds of power-up breaks and of power-up pairs swapped together.
    /// </summary>
    public enum SpecialCombos
    {
        NONE,
        LINE,
        BOMB,
        RAINBOW,
        BUTTERFLY,
        LINE_LINE,
        LINE_BOMB,
        LINE_RAINBOW,
        LINE_BUTTERFLY,
        BOMB_BOMB,
        BOMB_RAINBOW,
        BOMB_BUTTERFLY,
        BUTTERFLY_BUTTERFLY,
        RAINBOW_RAINBOW
    }

    public MatchTypes type;
    public List<BlockModel> matches;
    public BlockModel matchPiece;

    public MatchCombo(MatchTypes matchType, List<BlockModel> blocks, BlockModel piece)
    {
        type = matchType;
        matches = blocks;
        matchPiece = piece;
    }

    /// <summary>
    /// The points of every block in the match.
    /// </summary>
    public int GetPoints()
    {
        int points = 0;
        for (int i = 0; i < matches.Count; i++)
        {
            points += matches[i].Points;
        }
        return points;
    }
}
