/// <summary>
/// Notification categories with fixed values from 0 to 4.
/// </summary>
public enum NotificationCategory
{
	LifeRefill = 0,
	ParkChestReady = 1,
	EventStart = 2,
	EventEnd = 3,
	TimedChestReady = 4,
}
