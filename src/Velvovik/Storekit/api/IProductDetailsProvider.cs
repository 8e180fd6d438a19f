namespace Velvovik.Storekit.api
{
    /// <summary>
    /// Provides details about catalog products
    /// </summary>
    public interface IProductDetailsProvider
    {
        /// <summary>
        /// Returns offer details for a SKU, or null when none can be built.
        /// </summary>
        StorekitProductDetails GetProductDetails(string productId);
    }
}
