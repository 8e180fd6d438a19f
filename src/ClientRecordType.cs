/// <summary>
/// Six client record kinds with lower-case names; store is 0 and the default.
/// </summary>
public enum ClientRecordType
{
	store,
	deviceToken,
	fbAccessToken,
	unlockedLevelId,
	purchasedAt,
	deviceCount
}
