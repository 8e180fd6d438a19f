/*
 * Declares the store contract that PurchaseService reaches through ServiceManager.AppStore, and
 * the values that come back. ProductListResult carries catalogue queries, PurchaseResult carries
 * purchase outcomes, and ShopProductDisplayInfo is one entry of a configured shop layout. The
 * result types cannot be changed after construction, and a failed PurchaseResult logs a warning as
 * it is built.
 */
using System;
using LitJson;
using LANVANIA.Purchasing;

namespace LANVANIA.Purchasing
{
	/// <summary>
	/// A platform store: lists the products and buys them. Results arrive on the two events.
	/// </summary>
	public interface IAppStore
	{
		LANVANIAEvent<PurchaseResult> PurchaseResultEvent { get; }
		LANVANIAEvent<ProductListResult> ProductListResultEvent { get; }

		string Name { get; }
		string AnalyticsId { get; }
		string LocalCurrencyCode { get; }
		bool IsSupressingErrorMessaging { get; }

		/// <summary>
		/// GoogleAppStore passes each result to both the callback and ProductListResultEvent.
		/// </summary>
		void RequestProductList(ProductDefinition[] definitions, Action<ProductListResult> callback);
		void RequestUserData();

		/// <summary>
		/// Returns an id for the request, or null when the purchase could not be requested.
		/// </summary>
		string Purchase(StoreProduct item);

		/// <summary>
		/// PurchaseService uses this to match configured product ids against store products and
		/// purchase results.
		/// </summary>
		string ToSku(string productId);
	}

	public class ProductListResult
	{
		/// <summary>
		/// Failure result; Products stays null.
		/// </summary>
		public ProductListResult(string message)
		{
			IsSuccess = false;
			Message = message;
		}

		/// <summary>
		/// Success result; the array may still be null or empty, which PurchaseService treats as a
		/// reason to ask again.
		/// </summary>
		public ProductListResult(StoreProduct[] products)
		{
			IsSuccess = true;
			Products = products;
		}

		public bool IsSuccess { get; private set; }
		public string Message { get; private set; }
		public StoreProduct[] Products { get; private set; }
	}
}

public class PurchaseResult
{
	public PurchaseResult(
		string sku,
		PurchaseResultType type,
		string transactionId,
		string transactionDetails,
		string receiptData,
		string message,
		long dateUTCTicks,
		string localizedPrice,
        string requestId)
	{
		Sku = sku;
		Type = type;
		TransactionId = transactionId;
		TransactionDetails = transactionDetails;
		ReceiptData = receiptData;
		Message = message;
		DateUTCTicks = dateUTCTicks;
		LocalizedPrice = localizedPrice;
        RequestId = requestId;

		// Every failed result logs here, including those built by CreateFailure.
		if (type == PurchaseResultType.Failed)
		{
			Log.Warning(this, string.Format("Purchase failure [{0}]: {1}", sku, message));
		}
	}

	public PurchaseResultType Type { get; private set; }
	public string LocalizedPrice { get; private set; }
	public string Sku { get; private set; }
	public string TransactionId { get; private set; }
	public string RequestId { get; private set; }
	public string ReceiptData { get; private set; }
	public string TransactionDetails { get; private set; }
	public string Message { get; private set; }
	public long DateUTCTicks { get; private set; }

	public override string ToString()
	{
		return string.Format("{0}: {1} {2} {3}", Sku, TransactionId, Type.ToString (), Message);
	}

	/// <summary>
	/// Failure with no transaction data, zero ticks and a null request id.
	/// </summary>
	public static PurchaseResult CreateFailure(string sku, string error)
	{
		return new PurchaseResult(
            sku,
            PurchaseResultType.Failed,
            string.Empty,
            string.Empty,
            string.Empty,
            error,
            0L,
            string.Empty,
            null);
	}
}

[Serializable]
public class ShopProductDisplayInfo
{
	[JsonInclude]
	public string ProductId;
	[JsonInclude]
	public bool IsHighlighted;
	[JsonInclude]
	public string BadgeInfo;
	/// <summary>
	/// Matched against IAppStore.Name (such as "google") to hide the entry on that store.
	/// </summary>
	[JsonInclude]
	public string[] ExcludedPlatforms;
}
