/// <summary>
/// Opt-in contexts with fixed values from 0 to 3: level, out of lives, chest collected, event.
/// </summary>
public enum NotificationOptInContext
{
    LEVEL = 0,
    OUT_OF_LIVES = 1,
    CHEST_COLLECTED = 2,
    EVENT = 3
}
