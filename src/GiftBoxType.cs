/// <summary>
/// Gift box tiers, with NONE as the default 0 and GOLD at 4.
/// </summary>
public enum GiftBoxType
{
	NONE,
	DEFAULT,
	BRONZE,
	SILVER,
	GOLD
}
