/// <summary>
/// Outcome of a player profile update: success, connectivity, profanity or unknown.
/// </summary>
public enum PlayerUpdateResult
    {
        Success,
        Connectivity,
        Profanity,
        Unknown
    };
