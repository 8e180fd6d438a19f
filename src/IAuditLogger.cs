/// <summary>
/// Contract for auditing currency and purchase activity, with one method per operation. Several
/// take explicit before-and-after figures, such as oldBalance, amount and newBalance for earned
/// currency. AuditConsume splits consumption between purchased and free balances.
/// </summary>
public interface IAuditLogger
{
    void AuditPurchaseIntent(string productId);

    void AuditTransaction(string eventType, string vendor, string productId, string transactionId, long transactionDate, string error);

    void AuditEarnedCurrency(int oldBalance, int amount, int newBalance, string typeId);

    void AuditGiftFulfilled(string giftType, string fromFriend, int balanceBefore, int balanceAfter);

    void AuditGiftSent(string giftType, string[] friendIds);

    void AuditCoinsSpent(string itemType, int oldItemCount, int oldBalance, int itemCount, int totalCost, int newItemCount, int newBalance);

    void AuditConsume(int purchasedBalance, int purchasedToConsume, int freeBalance, int freeToConsume);

    void AuditCurrencyLeak(int total, int leakAmount);
}
