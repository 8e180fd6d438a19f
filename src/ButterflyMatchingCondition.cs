using System.Collections.Generic;

/// <summary>
/// On the level that brings in butterflies (square matches), coaching starts when the player keeps
/// missing while a square match is the best move on the board.
/// </summary>
public class ButterflyMatchingCondition : CoachingCondition
{
    private const int BUTTERFLY_LEVEL = 4;
    private const int INVALID_SWAPS = 2;

    public ButterflyMatchingCondition()
    {
    }

    public bool IsCoachingLevel(int levelNumber)
    {
        return levelNumber == BUTTERFLY_LEVEL;
    }

    public bool IsConditionMet(CoachingConditionContext context)
    {
        bool met = false;
        if (context.NumInvalidSwaps >= INVALID_SWAPS && context.Board != null)
        {
            List<Hint> hints = context.Board.FindAllActiveHints();
            met = hints.Count > 0 && hints[0].Priority == Hint.HintPriority.BUTTERFLY_MATCH;
        }
        return met;
    }

    public void ExecuteCoaching(InGameModel inGameModel)
    {
        inGameModel.StartForceCoaching();
    }
}
