// Stand-in for the Prime31 Android billing plugin (Prime31.GoogleIAB, GoogleIABManager, GooglePurchase, GoogleSkuInfo): answers unpaid, owns nothing.
using System;
using System.Collections.Generic;

namespace Prime31
{
    public static class GoogleIAB
    {
        static bool _nextPurchaseSucceeds;
        /// <summary>
        /// Purchases live only in memory for this process. Google Play keeps unconsumed purchases
        /// on its own side and its queryInventory reports them, but queryInventory here never
        /// returns anything this list holds.
        /// </summary>
        static readonly List<GooglePurchase> _owned = new List<GooglePurchase>();

        /// <summary>Billing is there: the supported event is raised.</summary>
        public static void init(string publicKey)
        {
            // publicKey is ignored, so no purchase signature is ever checked.
            GoogleIABManager.billingSupportedEvent?.Invoke();
        }

        /// <summary>Lists the skus asked for, without prices, and no purchases.</summary>
        public static void queryInventory(string[] skus)
        {
            var infos = new List<GoogleSkuInfo>();
            foreach (string sku in skus)
                infos.Add(new GoogleSkuInfo { productId = sku, price = string.Empty, priceCurrencyCode = string.Empty });
            GoogleIABManager.queryInventorySucceededEvent?.Invoke(new List<GooglePurchase>(), infos);
        }

        /// <summary>Nothing is paid: fails with response 1 (cancelled), unless a test armed one purchase.</summary>
        public static void purchaseProduct(string sku, string developerPayload)
        {
            if (!_nextPurchaseSucceeds)
            {
                GoogleIABManager.purchaseFailedEvent?.Invoke("not paid", 1);
                return;
            }
            _nextPurchaseSucceeds = false;
            // originalJson and signature stay empty, whereas a Play purchase carries its receipt
            // JSON and the signature over it.
            var purchase = new GooglePurchase
            {
                productId = sku,
                orderId = Guid.NewGuid().ToString(),
                developerPayload = developerPayload,
                purchaseState = GooglePurchase.GooglePurchaseState.Purchased,
                purchaseTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
                originalJson = string.Empty,
                signature = string.Empty
            };
            _owned.Add(purchase);
            GoogleIABManager.purchaseSucceededEvent?.Invoke(purchase);
        }

        public static void consumeProduct(string sku)
        {
            GooglePurchase purchase = _owned.Find(p => p.productId == sku);
            if (purchase == null)
            {
                GoogleIABManager.consumePurchaseFailedEvent?.Invoke("not owned: " + sku);
                return;
            }
            _owned.Remove(purchase);
            GoogleIABManager.consumePurchaseSucceededEvent?.Invoke(purchase);
        }

        /// <summary>TEST ONLY: makes the next purchaseProduct succeed. Nothing in the game or host calls it.</summary>
        public static void TestOnlySucceedNextPurchase()
        {
            _nextPurchaseSucceeds = true;
        }
    }

    /// <summary>The billing events, raised at once by GoogleIAB's calls.</summary>
    public static class GoogleIABManager
    {
        public static Action billingSupportedEvent;
        public static Action<string> billingNotSupportedEvent;
        public static Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
        public static Action<string> queryInventoryFailedEvent;
        public static Action<string, string> purchaseCompleteAwaitingVerificationEvent;
        public static Action<GooglePurchase> purchaseSucceededEvent;
        public static Action<string, int> purchaseFailedEvent;
        public static Action<GooglePurchase> consumePurchaseSucceededEvent;
        public static Action<string> consumePurchaseFailedEvent;
    }

    public class GooglePurchase
    {
        public enum GooglePurchaseState
        {
            Purchased,
            Canceled,
            Refunded
        }

        public string productId;
        public string orderId;
        public string developerPayload;
        public GooglePurchaseState purchaseState;
        public long purchaseTime;
        public string originalJson;
        public string signature;

        public override string ToString()
        {
            return string.Format("<GooglePurchase> productId: {0}, orderId: {1}, state: {2}, time: {3}", productId, orderId, purchaseState, purchaseTime);
        }
    }

    public class GoogleSkuInfo
    {
        public string productId;
        public string price;
        public string priceCurrencyCode;

        public override string ToString()
        {
            return string.Format("<GoogleSkuInfo> productId: {0}, price: {1} {2}", productId, price, priceCurrencyCode);
        }
    }
}
