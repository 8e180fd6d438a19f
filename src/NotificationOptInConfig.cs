using System;

/// <summary>
/// When the game asks the player to allow notifications: GameConfig's NotificationOptIn section.
/// </summary>
[Serializable]
public class NotificationOptInConfig
{
	public int FirstOptInLevel;
	public int LevelToRequest;
	public int LevelsToNext;
	public int MaxRequests;
	public long OptInCooldownInMilliseconds;
	// Every Nth check of these contexts may ask.
	public int ChestCollectReminderCount;
	public int EventReminderCount;
	public int ZeroLivesReminderCount;
}
