/// <summary>
/// Counts a level goal: every break of a block of the goal's type and colour adds one, and so does
/// every egg or popsicle collected for a GOLD or POPSICLE goal.
/// </summary>
public class GoalTrackerModel
{
    public delegate void progressChangedEventHandler(int oldProgress, int newProgress, float delay);
    public delegate void GoalCollectedHandler(TileModel tm, BlockModel block, float delay = 0.0f);

    public Goal MyGoal;
    public int Progress;
    /// <summary>
    /// Goal blocks still on the board, counted by BoardModel.CountGoals.
    /// </summary>
    public int OnBoard;

    /// <summary>
    /// The empty delegate lets the event be raised with no subscribers; the same holds for the
    /// collected event below.
    /// </summary>
    private event progressChangedEventHandler _progressChanged = delegate { };
    private event GoalCollectedHandler _goalCollected = delegate { };

    public GoalTrackerModel(InGameModel inGame, Goal goal)
    {
        MyGoal = goal;
        // With no in-game model or board nothing is registered, so Progress only changes if it is
        // set directly.
        if (inGame != null && inGame.MyBoardModel != null)
        {
            BoardModel board = inGame.MyBoardModel;
            board.RegisterForBlockBreakEvent(onBlockBreak);
            if (goal.BlockType == BlockTypes.GOLD)
            {
                // Collections go through onCollected, which reports a delay of 0 and neither
                // lowers OnBoard nor raises the collected event.
                board.GoldCollectedEvent.Register(onCollected);
            }
            else if (goal.BlockType == BlockTypes.POPSICLE)
            {
                board.RegisterForCollectPopsicleEvent(onCollected);
            }
        }
    }

    public bool IsComplete()
    {
        // Progress keeps counting past Value, so completion uses >=; a goal with a Value of 0 is
        // complete from the start.
        return Progress >= MyGoal.Value;
    }

    public void RegisterForProgressChangedEvent(progressChangedEventHandler handler)
    {
        _progressChanged += handler;
    }

    public void RegisterForGoalCollectedEvent(GoalCollectedHandler handler)
    {
        _goalCollected += handler;
    }

    public void UnregisterForGoalCollectedEvent(GoalCollectedHandler handler)
    {
        _goalCollected -= handler;
    }

    private void onCollected()
    {
        int oldProgress = Progress;
        Progress++;
        _progressChanged(oldProgress, Progress, 0f);
    }

    private void onBlockBreak(TileModel tm, BlockModel bm, bool ignoreEffect, float delay)
    {
        // For a RED MATCH goal a red MATCH block counts and a blue one does not; with Color NONE
        // both count.
        if (bm != null && bm.Type == MyGoal.BlockType && (MyGoal.Color == BlockColors.NONE || bm.Color == MyGoal.Color))
        {
            int oldProgress = Progress;
            Progress++;
            // The guard keeps OnBoard from going below zero when more goal blocks break than were
            // counted.
            if (OnBoard > 0)
            {
                OnBoard--;
            }
            _progressChanged(oldProgress, Progress, delay);
            _goalCollected(tm, bm, delay);
        }
    }
}
