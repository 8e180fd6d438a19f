/// <summary>
/// Groups the analytics error-code strings for backend async operations, transaction failures,
/// currency leaks, invalid exchanges, invalid redeemable types and quest parse exceptions.
/// </summary>
public class AnalyticsErrorCode
{
    #region error codes
    public const string BACKEND_ASYNC_OP           = "backend_async_op";
    public const string TRANSACTION_FAILURE        = "transaction_failure";
    public const string CURRENCY_LEAK              = "currency_leak";
    public const string INVALID_EXCHANGE           = "invalid_exchange";
    public const string INVALID_REDEEMABLE_TYPE    = "invalid_redeemable_type";
    public const string QUEST_PARSE_EXCEPTION      = "quest_parse_exception";
    #endregion
}
