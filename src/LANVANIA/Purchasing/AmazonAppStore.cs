/*
 * Implements the app-store interface over the Amazon IAP v2 plugin, turning its asynchronous
 * responses into ProductListResult and PurchaseResult events. Listeners are attached in OnEnable
 * and removed in OnDisable, so responses are handled only while the component is enabled. A
 * product list request keeps its callback in _productListCallback until the product-data response
 * arrives. A purchase keeps its product in _productToBePurchased until the purchase response,
 * which fulfills successful receipts with Amazon and reports the result. RequestUserData fills the
 * user id that purchase results carry.
 */
using System;
using System.Linq;
using UnityEngine;

namespace LANVANIA.Purchasing 
{
    public class AmazonAppStore : MonoBehaviour, IAppStore
    {
        /// <summary>
        /// Set in Awake, which Unity runs before OnEnable, so it exists before listeners are
        /// attached; every store call goes through it.
        /// </summary>
        private com.amazon.device.iap.cpt.IAmazonIapV2 _amazon;
        private string                                 _locCurrencyCd;
        /// <summary>
        /// Empty until a user-data response arrives; purchases reported before then carry an empty
        /// user id.
        /// </summary>
        private string                                 _userId = string.Empty;
        /// <summary>
        /// Non-null while a product list request is pending, and new requests are refused while it
        /// is set.
        /// </summary>
        private Action<ProductListResult>              _productListCallback;
        /// <summary>
        /// Product of the purchase in flight; onPurchaseResponse reads its SKU and price, and it is
        /// cleared once the result is raised.
        /// </summary>
        private StoreProduct                           _productToBePurchased;
        
        //===================================================================================
        // IAppStore API
        //===================================================================================

        public LANVANIAEvent<PurchaseResult>    PurchaseResultEvent    { get; private set; }
        public LANVANIAEvent<ProductListResult> ProductListResultEvent { get; private set; }
        public string[]                    Receipts               { get { return new string[0]; } }
        public string                      Name                   { get { return "amazon"; } }
        public string                      AnalyticsId            { get { return "AM"; } }
        public string                      LocalCurrencyCode      { get { return _locCurrencyCd; } }
        public bool                        IsSupressingErrorMessaging {get {return true;}}

        //===================================================================================
        // MonoBehaviour
        //===================================================================================

        //Called by Unity
        private void Awake()
        {
            _amazon = com.amazon.device.iap.cpt.AmazonIapV2Impl.Instance;

            PurchaseResultEvent    = new LANVANIAEvent<PurchaseResult>();
            ProductListResultEvent = new LANVANIAEvent<ProductListResult>();
        }

        //Called by Unity
        private void OnEnable()
        {
            _amazon.AddGetUserDataResponseListener(onGetUserDataResponse);
            _amazon.AddPurchaseResponseListener(onPurchaseResponse);
            _amazon.AddGetProductDataResponseListener(onGetProductDataResponse);
            _amazon.AddGetPurchaseUpdatesResponseListener(onGetPurchaseUpdatesResponse);

            // Reset on every enable; no other code here assigns it.
            _locCurrencyCd = string.Empty;
        }

        //Called by Unity
        private void OnDisable()
        {
            _amazon.RemoveGetUserDataResponseListener(onGetUserDataResponse);
            _amazon.RemovePurchaseResponseListener(onPurchaseResponse);
            _amazon.RemoveGetProductDataResponseListener(onGetProductDataResponse);
            _amazon.RemoveGetPurchaseUpdatesResponseListener(onGetPurchaseUpdatesResponse);
        }

        //===================================================================================
        // Public Functions
        //===================================================================================
        
        public void RequestProductList( ProductDefinition[] definitions, Action<ProductListResult> callback )
        {
            // Null definitions also take the else branch, so the callback gets the in-progress
            // message.
            if ( _productListCallback == null && definitions != null ) 
            {
                _productListCallback = callback;

                com.amazon.device.iap.cpt.SkusInput skusInput = new com.amazon.device.iap.cpt.SkusInput();
                // Null definitions are dropped and ids are lower-cased into Amazon SKUs, e.g.
                // "Gems_Pack" becomes "gems_pack".
                skusInput.Skus = definitions.Where(d => d != null).Select(d => ToSku(d.ProductId)).ToList();

                _amazon.GetProductData(skusInput);
            } 
            else if ( callback != null ) 
            { 
                // The refused caller gets the error directly; ProductListResultEvent is not raised
                // for it.
                callback.Invoke(new ProductListResult("Product list request already in progress")); 
            }
        }

        public void RequestUserData()
        {
            _amazon.GetUserData();
        }

        public string Purchase( StoreProduct item )
        {
            string requestId = null;

            // A null item fails at once through the purchase event, and the method returns a null
            // request id.
            if ( item == null ) 
            {
                completePurchaseCallback(PurchaseResult.CreateFailure(string.Empty, "Shop product not found.")); 
            } 
            else 
            {
                _productToBePurchased = item;

                com.amazon.device.iap.cpt.SkuInput skuInput = new com.amazon.device.iap.cpt.SkuInput();
                skuInput.Sku = item.Sku;

                com.amazon.device.iap.cpt.PurchaseResponse purchaseResponse = _amazon.Purchase(skuInput);
                // The id comes from the immediate response; the final outcome arrives later in
                // onPurchaseResponse.
                requestId = purchaseResponse.RequestId;
            }

            return requestId;
        }

        //===================================================================================
        // Private Functions
        //===================================================================================

        public string ToSku( string productId )
        {
            // Invariant culture keeps the SKU independent of the device locale, e.g. no Turkish
            // dotless-i change.
            return productId.ToLowerInvariant();
        }

        private void completePurchaseCallback( PurchaseResult result )
        {
            PurchaseResultEvent.Invoke(result);
            // Cleared only after listeners have run, leaving the slot free for the next purchase.
            _productToBePurchased = null;
        }

        private void completeProductListCallback( ProductListResult result )
        {
            // The direct callback fires once and is cleared so a new request can start; the event
            // fires for every result, even with no pending callback.
            if( _productListCallback != null ) 
            {
                _productListCallback.Invoke(result);
                _productListCallback = null;
            }

            ProductListResultEvent.Invoke(result);
        }

        private bool isProductDataResponseSuccessful( com.amazon.device.iap.cpt.GetProductDataResponse response )
        {
            bool isSuccessful;

            if( response != null ) 
            {
                string status = response.Status;
                // Only SUCCESSFUL counts as success; unrecognised statuses are also logged as
                // errors.
                switch( status )
                {
                    case "SUCCESSFUL": isSuccessful = true; break;
                    case "NOT_SUPPORTED":
                    case "FAILED": isSuccessful = false; break;
                    default : Log.Error(this, "Unsupported amazon product data request state: " + response.Status); isSuccessful = false; break;
                }
            } 
            else 
            {
                isSuccessful = false;
            }

            return isSuccessful;
        }

        private PurchaseResultType toProductResultType( com.amazon.device.iap.cpt.PurchaseResponse response )
        {
            PurchaseResultType result;

            if( response != null ) 
            {
                string status = response.Status;
                switch( status )
                {
                    case "SUCCESSFUL" : result = PurchaseResultType.Succeeded; break;
                    case "NOT_SUPPORTED" :
                    case "FAILED" :
                    case "INVALID_SKU" :
                    // ALREADY_PURCHASED is reported as a plain failure, like the other non-success
                    // states.
                    case "ALREADY_PURCHASED": result = PurchaseResultType.Failed; break;
                    default: Log.Error(this, "Unsupported amazon purchase state: " + response.Status); result = PurchaseResultType.Failed; break;
                }
            } 
            else 
            {
                result = PurchaseResultType.Failed;
            }

            return result;
        }

        private void fulfill(string receiptId)
        {
            com.amazon.device.iap.cpt.NotifyFulfillmentInput notifyFulfillmentInput = new com.amazon.device.iap.cpt.NotifyFulfillmentInput();
            notifyFulfillmentInput.ReceiptId = receiptId;
            // Sent for each successful purchase receipt, before the result event is raised.
            notifyFulfillmentInput.FulfillmentResult = "FULFILLED";
            _amazon.NotifyFulfillment(notifyFulfillmentInput);
        }

        //===================================================================================
        // Event Handlers
        //===================================================================================

        private void onGetProductDataResponse( com.amazon.device.iap.cpt.GetProductDataResponse response )
        {
            ProductListResult result = null;
            if( response != null )
            {
                Log.Debug(this, response.ToJson());

                System.Collections.Generic.Dictionary<string, com.amazon.device.iap.cpt.ProductData> itemDict = response.ProductDataMap;
                bool isSuccessful = isProductDataResponseSuccessful(response);
                if( isSuccessful )
                {
                    // The array is sized from the map, so each product in the response fills
                    // exactly one slot.
                    StoreProduct[] productList = new StoreProduct[itemDict.Count];
                    int count = 0;
                    foreach( com.amazon.device.iap.cpt.ProductData itemData in itemDict.Values )
                    {
                        productList[count] = new StoreProduct(itemData.Sku, itemData.Price);
                        Log.Debug(this, itemData.ToJson());
                        ++count;
                    }

                    result = new ProductListResult(productList);
                }
                else
                {
                    // On failure, the status string itself becomes the error in the result.
                    result = new ProductListResult(response.Status);
                }
            } 
            else 
            {
                // A null response still completes the pending callback, so later requests are not
                // blocked.
                result = new ProductListResult("Null Response");
            }
            
            completeProductListCallback(result);
        }

        private void onPurchaseResponse( com.amazon.device.iap.cpt.PurchaseResponse response )
        {
            PurchaseResult result = null;
            if( response != null ) 
            {
                Log.Debug(this, response.ToJson());

                PurchaseResultType status             = toProductResultType(response);
                string storeTransactionId = string.Empty;
                long   purchaseTime       = 0;

                // Transaction id and time stay empty and 0 unless the purchase succeeded with a
                // receipt; only then is the receipt fulfilled.
                if( status == PurchaseResultType.Succeeded && response.PurchaseReceipt != null )
                {
                    storeTransactionId = response.PurchaseReceipt.ReceiptId;
                    purchaseTime       = response.PurchaseReceipt.PurchaseDate;

                    fulfill(response.PurchaseReceipt.ReceiptId);
                }

                // The receipt id fills both transaction-id arguments; SKU and price come from the
                // product stored by Purchase.
                result = new PurchaseResult(_productToBePurchased.Sku, status, storeTransactionId, storeTransactionId, _userId, response.Status, purchaseTime, _productToBePurchased.LocalizedPrice, response.RequestId);
            }

            // A null response produces a null result, which is still raised to listeners and still
            // clears the pending product.
            completePurchaseCallback(result);
        }

        private void onGetPurchaseUpdatesResponse( com.amazon.device.iap.cpt.GetPurchaseUpdatesResponse response )
        {
            // Purchase updates are only logged; nothing here acts on them.
            if( response != null ) Log.Debug(this, response.ToJson());
        }

        private void onGetUserDataResponse( com.amazon.device.iap.cpt.GetUserDataResponse response )
        {
            if( response != null )
            {
                Log.Debug(this,"Amazon User Data Response: " + response.ToJson());
                // Kept for the PurchaseResults built later.
                _userId = response.AmazonUserData.UserId;
            }
        }
    }
}
