namespace Velvovik.Storekit.api
{
    /// <summary>
    /// A store product as the provider reports it; Receipt is set once it has been bought.
    /// </summary>
    public class StorekitProduct
    {
        public string ProductId { get; set; }
        public string Title { get; set; }

        /// <summary>
        /// The localized price to show.
        /// </summary>
        public string Price { get; set; }

        public StorekitReceipt Receipt { get; set; }

        public class StorekitReceipt
        {
            public object ReceiptObject;
            public string AnalyticsTransactionId;
            public string receipt;
        }
    }
}
