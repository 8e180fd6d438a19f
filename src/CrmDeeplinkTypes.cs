/// <summary>
/// Twelve deeplink type strings to compare incoming values against; Store holds "store_coin", and
/// each const value is compiled into every caller, so changing one means recompiling its users.
/// </summary>
public static class CrmDeeplinkTypes
{
	public const string WebLink = "web_url";

	public const string Store = "store_coin";

	public const string StorePowerup = "store_powerup";

	public const string FacebookConnect = "facebook_connect";

	public const string Inbox = "inbox";

	public const string Gift = "gift_item";

	public const string MultiGift = "gift_multiple_items";

	public const string Level = "level";

	public const string World = "world";

	public const string Settings = "settings";

	public const string FireTrigger = "fire_trigger";

	public const string UnlimitedLives = "unlimited_lives";
}
