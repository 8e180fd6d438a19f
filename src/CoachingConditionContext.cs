/// <summary>
/// What a coaching condition looks at: the board, the moves, the level and how many invalid swaps
/// were made in a row.
/// </summary>
public class CoachingConditionContext
{
    public BoardModel Board;
    public MovesModel Moves;
    public int LevelNumber;
    public int NumInvalidSwaps;

    public CoachingConditionContext(BoardModel board, MovesModel moves, int levelNumber, int numInvalidSwaps)
    {
        Board = board;
        Moves = moves;
        LevelNumber = levelNumber;
        NumInvalidSwaps = numInvalidSwaps;
    }
}
