/// <summary>
/// Identifies the universal add 'reason' for a player gaining something.
/// </summary>
public class AnalyticsAddReason {
  /// <summary>
  /// Each value is the exact reported reason string. The casing styles are mixed and must be kept
  /// as they are.
  /// </summary>
  public const string DEVELOPER                   = "DEVELOPER";
  public const string MAIL                        = "Mail";
  public const string FACEBOOK_LOGIN              = "FacebookLogin";
  public const string FIRST_STARTUP               = "FirstStartup";
  public const string CLAN                        = "Clan";
  public const string WIN_STREAK                  = "WinStreak";
  public const string STAR_CHEST                  = "StarChest";
  public const string PARK_UNLOCK                 = "ParkUnlockReward";
  public const string SOFT_LAUNCH_RESET           = "SL_Reset";       // Gift sent after getting to the first pain point or "area gate"
  public const string SOFT_LAUNCH_RESET_GIFT      = "SL_Reset_Gift";  // Gift sent after receiving the previous gift type
  public const string CUSTOMER_SERVICE            = "admin_customer_service";
}
