using UnityEngine;

public enum AnalyticsItemType
{
    /// <summary>
    /// Only Storable and Durable add the purchased amount to the previewed balance.
    /// </summary>
    Storable,   // Can track the balances, and can track the flow in and out. Server modification can be allowed or not. (lives, coins, dollars, shrooms)
    Durable,    // Example: booster in AF
    Immediate,  // Can track the flow, but not the balance. Instantaneous expenditure, cost and revenue. (bucks, booster outcome, )
    Transient,  // Item that exists for a limited time only.
}
