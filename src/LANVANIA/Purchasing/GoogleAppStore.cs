/*
 * Adapts the Prime31 Google Play billing plugin to IAppStore. Product-list queries, purchases and
 * consumes are started on the plugin, and the plugin's events are turned into ProductListResult
 * and PurchaseResult values. One Timeout is shared by all three kinds of request, so a new query,
 * purchase or consume only starts while it is complete, and every success and failure handler
 * completes it. A successful purchase is not reported until its consume succeeds. Purchases found
 * by an inventory query are queued and consumed one at a time, and each success raises
 * PurchaseResultEvent as a new purchase would.
 */
using System.Linq;
using UnityEngine;
using System;
using System.Collections.Generic;
using Prime31;
using LANVANIA.Purchasing;
using GooglePurchase = Prime31.GooglePurchase;
using GooglePurchaseState = Prime31.GooglePurchase.GooglePurchaseState;

namespace LANVANIA.Purchasing
{
	public class GoogleAppStore : MonoBehaviour, IAppStore
	{
		/// <summary>
		/// Holds the caller's callback while an inventory query runs. While it is non-null,
		/// RequestProductList refuses a second query; completeProductListCallback clears it after
		/// calling it.
		/// </summary>
		Action<ProductListResult> _productListCallback;
		string _locCurrencyCd;

		/// <summary>
		/// Product of the purchase in flight. It supplies the sku of failure results and the
		/// localized price on consume success, and completePurchaseCallback clears it.
		/// </summary>
		StoreProduct _productToBePurchased;
		/// <summary>
		/// Set only when a purchase succeeds. A consume failure is therefore reported as a purchase
		/// failure for that purchase, but not for queued inventory purchases.
		/// </summary>
		GooglePurchase _purchaseToBeConsumed;
		/// <summary>
		/// Purchases from an inventory query after the first. Each consume result dequeues and
		/// consumes the next one.
		/// </summary>
		Queue<GooglePurchase> _pendingConsumes = new Queue<GooglePurchase>();

		/// <summary>
		/// Stays false until billingSupportedEvent arrives, so queries and purchases made before
		/// then fail as unsupported.
		/// </summary>
		bool _isBillingSupported;

		const float TIMEOUT_INTERVAL = 15f;
		const string REQUEST_ID = "request_id";

		/// <summary>
		/// Gate shared by queries, purchases and consumes; a new request starts it with
		/// TIMEOUT_INTERVAL seconds.
		/// </summary>
		Timeout _requestTimeout = new Timeout();

		#region Unity methods

		/// <summary>
		/// Billing events are attached here, before init, so the plugin's supported-or-not answer
		/// is caught. They stay attached until OnDestroy, even while the component is disabled.
		/// </summary>
		void Awake()
		{
			GoogleIABManager.billingSupportedEvent += billingSupportedEvent;
			GoogleIABManager.billingNotSupportedEvent += billingNotSupportedEvent;

			var GoogleKey = "YOUR_GOOGLE_PLAY_LICENSE_KEY";
			GoogleIAB.init(GoogleKey);
		}

		/// <summary>
		/// Request result events are attached only while the component is enabled; results raised
		/// while it is disabled reach none of these handlers.
		/// </summary>
		void OnEnable()
		{
			GoogleIABManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
			GoogleIABManager.queryInventoryFailedEvent += queryInventoryFailedEvent;

			GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += purchaseCompleteAwaitingVerificationEvent;
			GoogleIABManager.purchaseSucceededEvent += purchaseSucceededEvent;
			GoogleIABManager.purchaseFailedEvent += purchaseFailedEvent;

			GoogleIABManager.consumePurchaseSucceededEvent += consumePurchaseSucceededEvent;
			GoogleIABManager.consumePurchaseFailedEvent += consumePurchaseFailedEvent;
		}

		void OnDisable()
		{
			GoogleIABManager.queryInventorySucceededEvent -= queryInventorySucceededEvent;
			GoogleIABManager.queryInventoryFailedEvent -= queryInventoryFailedEvent;

			GoogleIABManager.purchaseCompleteAwaitingVerificationEvent -= purchaseCompleteAwaitingVerificationEvent;
			GoogleIABManager.purchaseSucceededEvent -= purchaseSucceededEvent;
			GoogleIABManager.purchaseFailedEvent -= purchaseFailedEvent;

			GoogleIABManager.consumePurchaseSucceededEvent -= consumePurchaseSucceededEvent;
			GoogleIABManager.consumePurchaseFailedEvent -= consumePurchaseFailedEvent;
		}

		void OnDestroy()
		{
			GoogleIABManager.billingSupportedEvent -= billingSupportedEvent;
			GoogleIABManager.billingNotSupportedEvent -= billingNotSupportedEvent;
		}

		#endregion

		#region IAppStore implementation

		public LANVANIAEvent<PurchaseResult> PurchaseResultEvent
		{
			get { return _purchaseResultEvent; }
		}

		LANVANIAEvent<PurchaseResult> _purchaseResultEvent = new LANVANIAEvent<PurchaseResult>();

		public LANVANIAEvent<ProductListResult> ProductListResultEvent
		{
			get { return _productListResultEvent; }
		}

		LANVANIAEvent<ProductListResult> _productListResultEvent = new LANVANIAEvent<ProductListResult>();

		public string[] Receipts
		{
			get { throw new NotImplementedException(); }
		}

		public string Name
		{
			get { return "google"; }
		}

		public string AnalyticsId
		{
			get { return "GO"; }
		}

		public string LocalCurrencyCode
		{
			get { return _locCurrencyCd; }
		}

		public bool IsSupressingErrorMessaging
		{
			get { return false; /* no support for silent mode on Android */ }
		}

		public void RequestProductList(ProductDefinition[] definitions, Action<ProductListResult> callback)
		{
			// While another request holds the Timeout, the given callback replaces any stored one
			// and is answered at once with a failure. ProductListResultEvent fires with that
			// failure too.
			if (!_requestTimeout.IsComplete)
			{
				_productListCallback = callback;
				completeProductListCallback(new ProductListResult("Request already in progress."));
			}
			else if (_isBillingSupported)
			{
				// A stored callback means a query is still waiting. A null definitions array also
				// falls through to the "in progress" reply.
				if (_productListCallback == null && definitions != null)
				{
					_productListCallback = callback;
					_requestTimeout.Begin(TIMEOUT_INTERVAL);

					// Null definitions are dropped and each id is lowercased by ToSku, so the
					// plugin receives skus such as "gems_pack1".
					GoogleIAB.queryInventory(definitions
						.Where(d => d != null)
						.Select(d => ToSku(d.ProductId))
						.ToArray());
				}
				else if (callback != null)
				{
					callback(new ProductListResult("Product list request already in progress"));
				}
			}
			else
			{
				// The failure goes through completeProductListCallback, so both the callback and
				// the event receive it.
				_productListCallback = callback;
				completeProductListCallback(new ProductListResult("Billing not supported."));
				Log.Warning(this, "Attempting to request product list, but billing is not supported on this device according to Google Play.");
			}
		}

		public void RequestUserData()
		{
			
		}

		public string Purchase(StoreProduct item)
		{
            string requestId = null;

			// check if purchase can be requested
			if (item == null)
			{
				// Each refusal is reported synchronously through PurchaseResultEvent, and null is
				// returned. Here the sku is empty because there is no item.
				completePurchaseCallback(PurchaseResult.CreateFailure(string.Empty, "Store product not found."));
			}
			else if (!_requestTimeout.IsComplete)
			{
				completePurchaseCallback(PurchaseResult.CreateFailure(item.Sku, "Request already in progress."));
			}
			else if (_isBillingSupported == false)
			{
				completePurchaseCallback(PurchaseResult.CreateFailure(item.Sku, "Billing not supported."));
			}
			else
			{
                // generate and include client request identifier in developer payload (recommended best practice)
                requestId = Guid.NewGuid().ToString();

                // Stored before the plugin call so that failure and consume handlers can read the
                // sku and price.
                _productToBePurchased = item;
				_requestTimeout.Begin(TIMEOUT_INTERVAL);

				// The payload is the JSON object {"request_id": id}; consumePurchaseSucceededEvent
				// decodes it to put the id back on the result.
				GoogleIAB.purchaseProduct(
                    item.Sku,
                    Json.encode(new Dictionary<string, object>() { { REQUEST_ID, requestId } }));
			}

            // Null on every refusal path, otherwise the generated id.
            return requestId;
		}

		/// <summary>
		/// Lowercases the id, e.g. "Gems_Pack1" becomes "gems_pack1"; null or empty input gives an
		/// empty string.
		/// </summary>
		public string ToSku (string productId)
		{
			var result = string.Empty;
			if (!string.IsNullOrEmpty(productId))
			{
				result = productId.ToLowerInvariant ();
			}
			return result;
		}
		#endregion

		/// <summary>
		/// Both fields are cleared before listeners run, so a listener that starts a new purchase
		/// keeps its own product.
		/// </summary>
		void completePurchaseCallback(PurchaseResult result)
		{
			_productToBePurchased = null;
			_purchaseToBeConsumed = null;
			PurchaseResultEvent.Invoke(result);
		}

		/// <summary>
		/// The stored callback is answered first and cleared, then the event fires for all
		/// listeners whether or not a callback was stored.
		/// </summary>
		void completeProductListCallback(ProductListResult result)
		{
			if (_productListCallback != null)
			{
				_productListCallback(result);
				_productListCallback = null;
			}

			ProductListResultEvent.Invoke(result);
		}

		/// <summary>
		/// Refunded counts as Cancelled; any state other than the three listed is logged and
		/// treated as Failed.
		/// </summary>
		PurchaseResultType toPurchaseResultType(GooglePurchaseState purchaseState)
		{
			var result = default(PurchaseResultType);
			switch (purchaseState)
			{
			case GooglePurchaseState.Purchased:
				result = PurchaseResultType.Succeeded;
				break;
			case GooglePurchaseState.Canceled:
				result = PurchaseResultType.Cancelled;
				break;
			case GooglePurchaseState.Refunded:
				result = PurchaseResultType.Cancelled;
				break;
			default:
				Log.Error(this, "Unsupported google purchase state: " + purchaseState);
				result = PurchaseResultType.Failed;
				break;
			}
			return result;
		}

		PurchaseResultType toPurchaseResultType(int response)
		{
			PurchaseResultType result;
			// Only response 1 and -1005 become Cancelled; every other value, including 0, becomes
			// Failed.
			if (response == 1 || response == -1005)
			{
				result = PurchaseResultType.Cancelled;
			}
			else
			{
				result = PurchaseResultType.Failed;
			}
			return result;
		}

		// helper methods

		void consume(GooglePurchase purchase)
		{
			// Starts only when no other request holds the Timeout; otherwise the purchase is
			// neither consumed nor queued.
			if (_requestTimeout.IsComplete)
			{
				_requestTimeout.Begin(TIMEOUT_INTERVAL);
				GoogleIAB.consumeProduct(purchase.productId);
			}
		}

		#region Billing events

		void billingSupportedEvent()
		{
			Log.Debug(this, "billingSupportedEvent");
			_isBillingSupported = true;
		}

		void billingNotSupportedEvent(string error)
		{
			Log.Debug(this, "billingNotSupportedEvent: " + error);
			_isBillingSupported = false;
		}

		#endregion

		#region Product events

		void queryInventorySucceededEvent(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
		{
			// Completed first so that the consume below can start.
			_requestTimeout.Complete();

			StoreProduct[] products = null;

			if (skus != null)
			{
				Log.Debug(this, "Query Inventory: Skus received: " + skus.Count);

				products = new StoreProduct[skus.Count];
				for (int i = 0; i < skus.Count; ++i)
				{
					var item = skus[i];
					products[i] = new StoreProduct(item.productId, item.price);

					// Each sku overwrites the code, so the last sku's currency becomes
					// LocalCurrencyCode.
					_locCurrencyCd = item.priceCurrencyCode;

					Log.Debug(this, item.ToString());
				}
			}

			if (purchases != null)
			{
				Log.Debug(this, "Query Inventory: Purchases received: " + purchases.Count);

				// queue up all purchases for consumption
				if (purchases.Count>0)
				{
					// The first purchase is consumed now and the rest are queued; consume result
					// handlers start them one by one.
					consume(purchases[0]);
					for (int i = 1; i < purchases.Count; ++i)
					{
						_pendingConsumes.Enqueue(purchases[i]);
					}
				}
			}

			// Counted as success even when skus is null, in which case Products is null.
			var result = new ProductListResult(products);
			completeProductListCallback(result);
		}

		void queryInventoryFailedEvent(string error)
		{
			_requestTimeout.Complete();

			Log.Debug(this, "productListRequestFailedEvent: " + error);
			var result = new ProductListResult(error);
			completeProductListCallback(result);
		}

		#endregion

		#region Purchase events

		void purchaseCompleteAwaitingVerificationEvent(string purchaseData, string signature)
		{
			Log.Debug(this, "purchaseCompleteAwaitingVerificationEvent. purchaseData: " + purchaseData + ", signature: " + signature);
		}

		void purchaseSucceededEvent(GooglePurchase purchase)
		{
			_requestTimeout.Complete();

			Log.Debug(this, "purchaseSuccessfulEvent: " + purchase);

			// Remembered so that a consume failure can report this purchase; success is only
			// reported once the consume succeeds.
			_purchaseToBeConsumed = purchase;
			consume(purchase);
		}

		void purchaseFailedEvent(string error, int response)
		{
			_requestTimeout.Complete();

			Log.Debug(this, "purchaseFailedEvent: {0}, response: {1}", error, response);

			string productId = string.Empty;
			if (_productToBePurchased != null)
			{
				productId = _productToBePurchased.Sku;
			}

			var result = new PurchaseResult(
				productId,
				toPurchaseResultType(response),
                string.Empty,
                string.Empty,
                string.Empty,
				error,
                0L,
                string.Empty,
                null);
			completePurchaseCallback(result);
		}

        void consumePurchaseSucceededEvent(GooglePurchase purchase)
        {
			_requestTimeout.Complete();

			Log.Debug(this, "consumePurchaseSucceededEvent: " + purchase);

			// The price comes from the purchase in flight. Queued inventory purchases consumed
			// after the first get an empty price, because completePurchaseCallback has cleared the
			// product by then.
			string localizedPrice = string.Empty;
			if (_productToBePurchased != null)
			{
				localizedPrice = _productToBePurchased.LocalizedPrice;
			}

			if (purchase != null)
			{
				var result = toPurchaseResultType(purchase.purchaseState);

                string requestId = null;
                // Recovers the id written by Purchase; a payload without that key leaves it null.
                var metadata = Json.decode(purchase.developerPayload) as Dictionary<string, object>;
                if (metadata != null && metadata.ContainsKey(REQUEST_ID))
                {
                    requestId = metadata[REQUEST_ID].ToString();
                }

                var purchaseResult = new PurchaseResult(purchase.productId,
					                                    result,
					                                    purchase.orderId,
					                                    purchase.originalJson,
					                                    purchase.signature,
					                                    purchase.ToString(),
					                                    purchase.purchaseTime,
					                                    localizedPrice,
                                                        requestId);
				completePurchaseCallback(purchaseResult);
			}

			// Whatever the outcome above, the next queued purchase is consumed.
			if (_pendingConsumes.Count > 0)
			{
				var pendingPurchase = _pendingConsumes.Dequeue();
				consume(pendingPurchase);
			}
        }

		void consumePurchaseFailedEvent (string error)
		{
			_requestTimeout.Complete();

			Log.Debug(this, "consumePurchaseFailedEvent: " + error);

			string productId = string.Empty;
			if (_productToBePurchased != null)
			{
				productId = _productToBePurchased.Sku;
			}

			// notify that a successfully purchased item couldn't be marked as consumed
			if (_purchaseToBeConsumed != null)
			{
				var purchaseResult = new PurchaseResult(
					productId,
					PurchaseResultType.Failed,
					_purchaseToBeConsumed.orderId,
                    string.Empty,
                    string.Empty,
					error,
                    0L,
                    string.Empty,
                    null);
				completePurchaseCallback(purchaseResult);
			}

			// Advances the queue even after a failure, so one bad consume does not stall the rest.
			if (_pendingConsumes.Count > 0)
			{
				var nextPurchase = _pendingConsumes.Dequeue();
				consume(nextPurchase);
			}
        }

		#endregion
	}
}
