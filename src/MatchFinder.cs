using System.Collections.Generic;

/// <summary>
/// Finds matches on a board: lines of three or more blocks of one colour, and 2x2 squares. Blocks
/// are read through MatchFinderBoardContext, so a trial copy of the board works as well as the
/// live one.
/// </summary>
public class MatchFinder
{
    private const int MIN_LINE = 3;

    public MatchFinder()
    {
    }

    /// <summary>
    /// Every match in the active area, one combo per group of touching lines and squares, plus a
    /// DROPDOWN combo for each dropdown that reached the bottom row.
    /// </summary>
    public List<MatchCombo> GetAllMatchesOnBoard(MatchFinderBoardContext board)
    {
        List<MatchCombo> result = new List<MatchCombo>();
        HashSet<BlockModel> used = new HashSet<BlockModel>();
        for (int y = board.ActiveMinY; y < board.ActiveMaxY; y++)
        {
            for (int x = board.ActiveMinX; x < board.ActiveMaxX; x++)
            {
                BlockModel block = board.GetActiveSwappableBlock(x, y);
                if (block == null || used.Contains(block))
                {
                    continue;
                }

                List<BlockModel> group = GetConnectedObjects(board, block);
                // Grow the group through every block matched with one already in it.
                for (int i = 0; i < group.Count; i++)
                {
                    List<BlockModel> more = GetConnectedObjects(board, group[i]);
                    for (int j = 0; j < more.Count; j++)
                    {
                        if (!group.Contains(more[j]))
                        {
                            group.Add(more[j]);
                        }
                    }
                }

                if (group.Count > 0)
                {
                    used.UnionWith(group);
                    result.Add(GetMatch(board, group));
                }
            }
        }

        for (int x = board.ActiveMinX; x < board.ActiveMaxX; x++)
        {
            BlockModel bottom = board.GetActiveSwappableBlock(x, board.ActiveMinY);
            if (bottom != null && bottom.Type == BlockTypes.DROPDOWN)
            {
                result.Add(new MatchCombo(MatchCombo.MatchTypes.DROPDOWN, new List<BlockModel> { bottom }, bottom));
            }
        }

        return result;
    }

    public bool MatchExists(MatchFinderBoardContext board)
    {
        return GetAllMatchesOnBoard(board).Count > 0;
    }

    public bool BlockHasMatch(MatchFinderBoardContext board, BlockModel block)
    {
        return GetConnectedObjects(board, block).Count > 0;
    }

    /// <summary>
    /// The match the block is part of, or null.
    /// </summary>
    public MatchCombo FindSingleMatch(MatchFinderBoardContext board, BlockModel block)
    {
        List<BlockModel> connected = GetConnectedObjects(board, block);
        return connected.Count > 0 ? GetMatch(board, connected) : null;
    }

    /// <summary>
    /// The block, first, with every block in a line of three or more or a 2x2 square through it;
    /// empty when it is in none.
    /// </summary>
    public List<BlockModel> GetConnectedObjects(MatchFinderBoardContext board, BlockModel block)
    {
        List<BlockModel> result = new List<BlockModel>();
        if (!isMatchable(block))
        {
            return result;
        }

        result.Add(block);
        addAll(result, line(board, block, 1, 0), MIN_LINE);
        addAll(result, line(board, block, 0, 1), MIN_LINE);
        for (int dx = -1; dx <= 0; dx++)
        {
            for (int dy = -1; dy <= 0; dy++)
            {
                List<BlockModel> square = new List<BlockModel>();
                for (int i = 0; i < 4; i++)
                {
                    BlockModel other = board.GetActiveSwappableBlock(block.X + dx + i % 2, block.Y + dy + i / 2);
                    if (sameColor(block, other))
                    {
                        square.Add(other);
                    }
                }
                addAll(result, square, 4);
            }
        }

        if (result.Count == 1)
        {
            result.Clear();
        }
        return result;
    }

    /// <summary>
    /// Names the shape of a set of matched blocks. The piece is the crossing of an L or T, or else
    /// the block moved last.
    /// </summary>
    public MatchCombo GetMatch(MatchFinderBoardContext board, List<BlockModel> blocks)
    {
        if (blocks == null || blocks.Count < MIN_LINE)
        {
            return null;
        }

        HashSet<BlockModel> set = new HashSet<BlockModel>(blocks);
        int longest = 0;
        bool longestIsRow = false;
        BlockModel crossing = null;
        bool crossingAtEnds = false;
        bool hasSquare = false;
        BlockModel piece = blocks[0];
        for (int i = 0; i < blocks.Count; i++)
        {
            BlockModel b = blocks[i];
            int left = run(set, b, -1, 0), right = run(set, b, 1, 0);
            int down = run(set, b, 0, -1), up = run(set, b, 0, 1);
            int row = left + right + 1;
            int column = down + up + 1;
            if (row > longest) { longest = row; longestIsRow = true; }
            if (column > longest) { longest = column; longestIsRow = false; }
            if (row >= MIN_LINE && column >= MIN_LINE && crossing == null)
            {
                crossing = b;
                crossingAtEnds = (left == 0 || right == 0) && (down == 0 || up == 0);
            }
            if (inSet(set, b, 1, 0) && inSet(set, b, 0, 1) && inSet(set, b, 1, 1))
            {
                hasSquare = true;
            }
            if (b.LastMove > piece.LastMove)
            {
                piece = b;
            }
        }

        MatchCombo.MatchTypes type = MatchCombo.MatchTypes.NONE;
        if (longest >= 6)
        {
            type = MatchCombo.MatchTypes.MATCH_6_7;
        }
        else if (longest == 5)
        {
            type = MatchCombo.MatchTypes.MATCH_5;
        }
        else if (crossing != null)
        {
            type = crossingAtEnds ? MatchCombo.MatchTypes.MATCH_L : MatchCombo.MatchTypes.MATCH_T;
            piece = crossing;
        }
        else if (longest == 4)
        {
            type = longestIsRow ? MatchCombo.MatchTypes.MATCH_4_ROW : MatchCombo.MatchTypes.MATCH_4_COLUMN;
        }
        else if (hasSquare)
        {
            type = MatchCombo.MatchTypes.MATCH_4_SQUARE;
        }

        return new MatchCombo(type, blocks, piece);
    }

    /// <summary>
    /// Swapping these two types together sets off a combination even without a match.
    /// </summary>
    public bool IsSpecialMatch(BlockTypes a, BlockTypes b)
    {
        return a == BlockTypes.RAINBOW || b == BlockTypes.RAINBOW || (isComboPowerUp(a) && isComboPowerUp(b));
    }

    /// <summary>
    /// The power-up a match makes, placed at its piece, or null for a plain match.
    /// </summary>
    public BlockModel BlockFromCombo(MatchCombo combo)
    {
        BlockTypes type;
        BlockColors color = combo.matchPiece.Color;
        switch (combo.type)
        {
            case MatchCombo.MatchTypes.MATCH_4_ROW: type = BlockTypes.ROW_BREAKER; break;
            case MatchCombo.MatchTypes.MATCH_4_COLUMN: type = BlockTypes.COLUMN_BREAKER; break;
            case MatchCombo.MatchTypes.MATCH_4_SQUARE: type = BlockTypes.ROCKET; break;
            case MatchCombo.MatchTypes.MATCH_L: type = BlockTypes.BOMB_BREAKER; break;
            case MatchCombo.MatchTypes.MATCH_T: type = BlockTypes.X_BREAKER; break;
            case MatchCombo.MatchTypes.MATCH_5:
            case MatchCombo.MatchTypes.MATCH_6_7:
                type = BlockTypes.RAINBOW;
                color = BlockColors.NONE;
                break;
            default:
                return null;
        }

        BlockModel block = null;
        if (GameResourceManager.instance != null)
        {
            block = GameResourceManager.instance.GetBlockModel(new BlockModel(color, type).ToString());
        }
        if (block != null)
        {
            block.X = combo.matchPiece.X;
            block.Y = combo.matchPiece.Y;
        }
        return block;
    }

    private static bool isComboPowerUp(BlockTypes t)
    {
        return t == BlockTypes.ROW_BREAKER || t == BlockTypes.COLUMN_BREAKER || t == BlockTypes.X_BREAKER ||
            t == BlockTypes.BOMB_BREAKER || t == BlockTypes.ROCKET;
    }

    private static bool isMatchable(BlockModel b)
    {
        return b != null && b.Matchable && b.Color != BlockColors.NONE;
    }

    private static bool sameColor(BlockModel a, BlockModel b)
    {
        return isMatchable(a) && isMatchable(b) && a.Color == b.Color;
    }

    /// <summary>
    /// The unbroken line of same-coloured blocks through the block along (dx, dy).
    /// </summary>
    private static List<BlockModel> line(MatchFinderBoardContext board, BlockModel block, int dx, int dy)
    {
        List<BlockModel> result = new List<BlockModel> { block };
        for (int dir = -1; dir <= 1; dir += 2)
        {
            int x = block.X + dx * dir;
            int y = block.Y + dy * dir;
            BlockModel other = board.GetActiveSwappableBlock(x, y);
            while (sameColor(block, other))
            {
                result.Add(other);
                x += dx * dir;
                y += dy * dir;
                other = board.GetActiveSwappableBlock(x, y);
            }
        }
        return result;
    }

    private static void addAll(List<BlockModel> into, List<BlockModel> blocks, int minimum)
    {
        if (blocks.Count >= minimum)
        {
            for (int i = 0; i < blocks.Count; i++)
            {
                if (!into.Contains(blocks[i]))
                {
                    into.Add(blocks[i]);
                }
            }
        }
    }

    private static bool inSet(HashSet<BlockModel> set, BlockModel b, int dx, int dy)
    {
        foreach (BlockModel other in set)
        {
            if (other.X == b.X + dx && other.Y == b.Y + dy)
            {
                return true;
            }
        }
        return false;
    }

    private static int run(HashSet<BlockModel> set, BlockModel b, int dx, int dy)
    {
        int n = 0;
        while (inSet(set, b, dx * (n + 1), dy * (n + 1)))
        {
            n++;
        }
        return n;
    }
}
