/// <summary>
/// Unlock award kinds used by IAchievementService.GetAchievementByUnlock, with None as the default
/// 0.
/// </summary>
public enum UnlockAwardType
{
	None,
	Animal,
	Booster,
	Hat,
	HardCurrency,
	Leaves,
	PiggyBank
}
