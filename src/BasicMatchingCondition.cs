/// <summary>
/// On the first levels, coaching starts once the player has tried a few swaps that match nothing.
/// </summary>
public class BasicMatchingCondition : CoachingCondition
{
    private const int LAST_LEVEL = 3;
    private const int INVALID_SWAPS = 2;

    public BasicMatchingCondition()
    {
    }

    public bool IsCoachingLevel(int levelNumber)
    {
        return levelNumber >= 1 && levelNumber <= LAST_LEVEL;
    }

    public bool IsConditionMet(CoachingConditionContext context)
    {
        return context.NumInvalidSwaps >= INVALID_SWAPS;
    }

    public void ExecuteCoaching(InGameModel inGameModel)
    {
        inGameModel.StartForceCoaching();
    }
}
