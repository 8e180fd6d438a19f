/// <summary>
/// AdOutOfMovesContext carries the goal trackers and companion index and goal for an out-of-moves
/// ad, and the two provider classes pass store-specific app ids and zones from GameConfig to
/// MobileAdcolonyProvider.
/// </summary>
public class AdOutOfMovesContext
{
    public readonly GoalTrackerModel[] GoalTrackers;
    public readonly int CompanionIndex;
    public readonly int CompanionGoal;

    public AdOutOfMovesContext(GoalTrackerModel[] goalTrackers, int companionIndex, int companionGoal)
    {
        GoalTrackers = goalTrackers;
        CompanionIndex = companionIndex;
        CompanionGoal = companionGoal;
    }

    public bool IsCompanionMode
    {
        get
        {
            // Companion mode is inferred purely from the trackers: a null or empty array means
            // companion mode, whatever CompanionIndex and CompanionGoal hold.
            return GoalTrackers == null || GoalTrackers.Length == 0;
        }
    }
}

public class AmazonAdcolonyProvider : MobileAdcolonyProvider
{
    private const string amazon_app_version = "version:1.0,store:amazon";

    /// <summary>
    /// Arguments are passed in this order: app id, then the out-of-lives zone, the out-of-moves
    /// zone and the pregame zone.
    /// </summary>
    public AmazonAdcolonyProvider()
        : base(GameConfig.instance.Adcolony.AmazonAppId,
            GameConfig.instance.Adcolony.AmazonOutOfLivesVideoZone,
            GameConfig.instance.Adcolony.AmazonOutOfMovesVideoZone,
            GameConfig.instance.Adcolony.AmazonPregameVideoZone)
    { }
}

public class AndroidAdcolonyProvider : MobileAdcolonyProvider
{
    private const string android_app_version = "version:1.0,store:google";

    /// <summary>
    /// Same argument order as the Amazon provider, filled from the Android settings.
    /// </summary>
    public AndroidAdcolonyProvider()
        : base(GameConfig.instance.Adcolony.AndroidAppId,
            GameConfig.instance.Adcolony.AndroidOutOfLivesVideoZone,
            GameConfig.instance.Adcolony.AndroidOutOfMovesVideoZone,
            GameConfig.instance.Adcolony.AndroidPregameVideoZone)
    { }
}
