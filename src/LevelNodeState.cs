/// <summary>
/// Map node states with fixed values; Unknown is 0 and so the default.
/// </summary>
public enum LevelNodeState
{
    Unknown = 0,
    Hidden = 1,
    Revealed = 2,
    Playable = 3
}
