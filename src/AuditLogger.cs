/*
 * Writes audit records for purchases, gifts, coin spending, earned and consumed currency, and
 * currency leaks as formatted Info messages on five named loggers. Each method only formats its
 * arguments and logs them, so no state is kept and no call order is needed. Currency records are
 * tagged with ResourceType.HardCurrency.
 */
using System;
using System.Linq;
using UnityEngine;

public class AuditLogger : MonoBehaviour, IAuditLogger
{
	readonly gs.log.Logger _iapLogger = gs.LoggerFactory.GetLogger("audit.iap");
	readonly gs.log.Logger _giftLogger = gs.LoggerFactory.GetLogger("audit.gift");
	readonly gs.log.Logger _coinLogger = gs.LoggerFactory.GetLogger("audit.coin");
	readonly gs.log.Logger _earnLogger = gs.LoggerFactory.GetLogger("audit.earn");
	readonly gs.log.Logger _currencyLogger = gs.LoggerFactory.GetLogger("audit.currency");

	public void AuditPurchaseIntent(string productId)
	{
		_iapLogger.Info("requestPayment({0})", productId);
	}

	public void AuditTransaction(string eventType, string vendor, string productId, string transactionId, long transactionDate, string error)
	{
		// transactionEvent [transactionEventType, vendor, [source-products], [target-products], transactionId, transactionDate, [errorInfo]]
		_iapLogger.Info("transactionEvent({0}, {1}, {2}, {3}, {4}, {5})", eventType, vendor, productId, transactionId, transactionDate, error);
	}

	/// <summary>
	/// typeId is optional. When it is null, String.Format prints an empty field, so the record
	/// keeps five positions with the resource type second.
	/// </summary>
	public void AuditEarnedCurrency(int oldBalance, int amount, int newBalance, string typeId = null)
	{
		_earnLogger.Info("earnedItem({0}, {1}, {2}, {3}, {4})", typeId, ResourceType.HardCurrency, oldBalance, amount, newBalance);
	}

	public void AuditGiftFulfilled(string itemId, string fromFriend, int balanceBefore, int balanceAfter)
	{
		// claimGift [resourceType, resourceId, sourceUser, balanceBefore, balanceAfter
		_giftLogger.Info("claimGift({0}, {1}, {2}, {3})", itemId, fromFriend, balanceBefore, balanceAfter);
	}

	/// <summary>
	/// A null recipient list is logged as empty brackets instead of throwing. For example, ids a
	/// and b become "a,b" inside the brackets.
	/// </summary>
	public void AuditGiftSent(string itemId, string[] friendIds)
	{
		var recipientArray = string.Empty;
		if (friendIds != null)
		{
			recipientArray = string.Join(",", friendIds);
		}
		// sendGift [resourceType, resourceId, targetUsers]
		_giftLogger.Info("sendGift({0}, [{1}]", itemId, recipientArray);
	}

	public void AuditCoinsSpent(string itemType, int oldItemCount, int oldBalance, int itemCount, int totalCost, int newItemCount, int newBalance)
	{
		// spendFts [ resourceType, resourceId, balanceBefore, currencyBalanceBefore, currencyAmount, currencyBalanceAfter, balanceAfter ]
		_coinLogger.Info("spendCoins({0}, {1}, {2}, {3}, {4}, {5}, {6}, {7})", ResourceType.HardCurrency, itemType, oldItemCount, oldBalance, itemCount, totalCost, newItemCount, newBalance);
	}

	/// <summary>
	/// Purchased and free currency are logged as two groups of type, balance before, amount and
	/// balance after. The after value is clamped at zero, so a balance of 5 with 8 to consume logs
	/// 0, not -3.
	/// </summary>
	public void AuditConsume(int purchasedBalance, int purchasedToConsume, int freeBalance, int freeToConsume)
	{
		// spends [ resourceType, resourceId, balanceBefore, value, balanceAfter ]
		var fakePurchasedString = string.Format("[{0}, {1}, {2}, {3}]", ResourceType.HardCurrency, purchasedBalance, purchasedToConsume, Math.Max(0, purchasedBalance-purchasedToConsume));
		var fakeFreeString = string.Format("[{0}, {1}, {2}, {3}]", ResourceType.HardCurrency, freeBalance, freeToConsume, Math.Max(0, freeBalance-freeToConsume));
		_currencyLogger.Info("consume({0}, {1})", fakePurchasedString, fakeFreeString);
	}

	public void AuditCurrencyLeak(int total, int leakAmount)
	{
		// Also raises a warning on the general log, so a leak shows up outside the audit channel.
		Log.Warning(this, "AuditCurrencyLeak");
		_currencyLogger.Info("leak({0}, {1}, {2}", ResourceType.HardCurrency, total, leakAmount);
	}
}
