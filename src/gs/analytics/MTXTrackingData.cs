using System.Collections.Generic;

namespace gs.analytics
{
	/// <summary>
	/// One purchase as analytics tracks it: the product, the store's transaction and the local
	/// price (country code, currency code and value).
	/// </summary>
	public class MTXTrackingData
	{
		public MTXTrackingData(string productId)
		{
			ProductId = productId;
		}

		public string ProductId { get; private set; }
		public string StoreTransactionId { get; set; }
		public string MarketId { get; set; }
		public int Quantity { get; set; }
		public string ResponseCode { get; set; }
		public Dictionary<string, object> ProductDetails { get; set; }
		public string LoccountryCd { get; set; }
		public string LoccurrCd { get; set; }
		public string LoccurrVal { get; set; }
	}
}
