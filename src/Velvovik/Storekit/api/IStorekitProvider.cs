/*
 * Operations of a storekit backend: initialize, register listeners, purchase, consume, restore and
 * validate receipts. It also queries all, processed and ready-to-consume products. AddListener
 * registers the IStorekitListener whose methods match these operations' outcomes.
 */
using System.Collections.Generic;

namespace Velvovik.Storekit.api
{
    public interface IStorekitProvider
    {
        void Initialize();

        void AddListener(IStorekitListener listener);

        void ValidateReceipt(string receipt);

        bool IsSubscriptionActive(StorekitProduct p);

        void ConsumeProduct(StorekitProduct product);

        void PurchaseProduct(string productId);

        void RestorePurchases();

        List<StorekitProduct> GetAllProducts();

        List<StorekitProduct> GetProcessedProducts();

        List<StorekitProduct> GetReadyToConsume();
    }
}
