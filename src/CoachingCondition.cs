/// <summary>
/// A contract that pairs a level-number check and a context check with running coaching on a game
/// model.
/// </summary>
public interface CoachingCondition
{
	void ExecuteCoaching(InGameModel inGameModel);

	bool IsConditionMet(CoachingConditionContext context);

	bool IsCoachingLevel(int levelNumber);
}
