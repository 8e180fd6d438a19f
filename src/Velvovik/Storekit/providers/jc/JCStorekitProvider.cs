using System.Collections.Generic;
using Velvovik.Storekit.api;

namespace Velvovik.Storekit.providers.jc
{
    /// <summary>
    /// Storekit provider over the native store plugin. No native plugin is present in this build,
    /// so the store reports itself unavailable: nothing is listed, bought, consumed or restored.
    /// </summary>
    public class JCStorekitProvider : IStorekitProvider
    {
        private const string NOT_AVAILABLE = "Storekit not available.";

        private readonly List<IStorekitListener> _listeners = new List<IStorekitListener>();

        public JCStorekitProvider(IDictionary<string, int> products, IProductDetailsProvider detailsProvider, bool autoConsume,
            StorekitStore store, string licenseKey, string merchantId)
        {
        }

        public void Initialize()
        {
            foreach (IStorekitListener listener in _listeners)
            {
                listener.OnInitializeFail(NOT_AVAILABLE);
            }
        }

        public void AddListener(IStorekitListener listener)
        {
            _listeners.Add(listener);
        }

        public void ValidateReceipt(string receipt)
        {
        }

        public bool IsSubscriptionActive(StorekitProduct p)
        {
            return false;
        }

        public void ConsumeProduct(StorekitProduct product)
        {
            foreach (IStorekitListener listener in _listeners)
            {
                listener.OnConsumeFail(NOT_AVAILABLE, product);
            }
        }

        public void PurchaseProduct(string productId)
        {
            StorekitProduct product = new StorekitProduct { ProductId = productId };
            foreach (IStorekitListener listener in _listeners)
            {
                listener.OnPurchaseFail(product, StorekitPurchaseFailure.PurchasingUnavailable, NOT_AVAILABLE);
            }
        }

        public void RestorePurchases()
        {
            foreach (IStorekitListener listener in _listeners)
            {
                listener.OnPurchasesRestoreFail(NOT_AVAILABLE);
            }
        }

        public List<StorekitProduct> GetAllProducts()
        {
            return null;
        }

        public List<StorekitProduct> GetProcessedProducts()
        {
            return new List<StorekitProduct>();
        }

        public List<StorekitProduct> GetReadyToConsume()
        {
            return new List<StorekitProduct>();
        }
    }
}
