/*
 * Platform-native storekit bridge. Initialize takes a plugin context, products keyed by ID, the
 * store name as a string, an auto-consume flag, a license key and a merchant ID. Consuming a
 * product needs both its ID and a consume token.
 */
using Velvovik.Core.Context;
using Velvovik.Storekit.api;
using System.Collections.Generic;

namespace Velvovik.Storekit.providers.jc.native
{
    public interface INativeStorekit
    {
        void Initialize(PluginContext context, IDictionary<string, int> products, 
					string store, bool autoConsume, string licenseKey, string merchantId);

        bool IsSubscriptionActive(StorekitProduct product);

        void ConsumeProduct(string productId, string consumeToken);

        void PurchaseProduct(string productId);

        void RestorePurchases();

        void SetReceiptValidation(bool flag);
    }
}
