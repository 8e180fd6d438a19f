/// <summary>
/// Holds the analytics gift-type label for delayed paid-coin repayments.
/// </summary>
public class AnalyticsAdminGiftType
{
    public const string REPAYMENT_HARD_CURRENCY = "delayed_paid_coins";
}
