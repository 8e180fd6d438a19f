/// <summary>
/// Seven achievement states, numbered 0 (Locked) through 6 (Expired) by declaration order.
/// </summary>
public enum AchievementState
{
	Locked,
	Available,
	InProgress,
	AbleToComplete,
	Completed,
	RewardsGranted,
	Expired
}
