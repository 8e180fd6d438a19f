/*
 * Adapts a native storekit provider to the game's store interface. RequestProductList turns
 * product IDs into a lowercase SKU dictionary, then builds and initializes a JCStorekitProvider
 * with this object as listener. The initialize callbacks turn the provider's products into a
 * ProductListResult, which goes to a one-shot callback and to ProductListResultEvent. Purchase
 * sends a SKU to the provider, and the listener methods report success or failure through
 * PurchaseResultEvent. Successful purchases that arrive before any product list result are queued
 * and replayed afterward. GetProductDetails merges reward items, event upsells and pending bonuses
 * into preview balances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velvovik.Storekit.api;
using Velvovik.Storekit.providers.jc;
using UnityEngine;

namespace LANVANIA.Purchasing
{
	public class VelvoVikAppStore : MonoBehaviour, IAppStore, IStorekitListener, IProductDetailsProvider
	{
		private IStorekitProvider _provider;
		/// <summary>
		/// One-shot callback for the pending product-list request; while it is non-null, new
		/// requests are refused.
		/// </summary>
		private Action<ProductListResult> _productListCallback;

		/// <summary>
		/// Definitions from the last request, which GetProductDetails uses to look up reward items.
		/// </summary>
		private ProductDefinition[] _currentProducts;
		/// <summary>
		/// Set once any product list result is delivered; until then successful purchases go to
		/// _deferredPurchases.
		/// </summary>
		private bool _hasReceivedProductList;

		private const Velvovik.Storekit.api.StorekitStore STORE = Velvovik.Storekit.api.StorekitStore.Google;
		private const string LICENSE = "YOUR_GOOGLE_PLAY_LICENSE_KEY";

		private StorekitProductDetails _productDetails;

		private List<PurchaseResult> _deferredPurchases = new List<PurchaseResult>();

		/// <summary>
		/// Result signal invoked during no-longer-requested product purchase or restore purchase.
		/// </summary>
		public LANVANIAEvent<PurchaseResult> PurchaseResultEvent { get; private set; }

		/// <summary>
		/// Result signal invoked during product list request.
		/// </summary>
		public LANVANIAEvent<ProductListResult> ProductListResultEvent { get; private set; }

		public string Name
		{
			get { return STORE.ToString(); }
		}

		/// <summary>
		/// The abbreviated store name.
		/// </summary>
		public string AnalyticsId
		{
			get
			{
				return "GO";
			}
		}

		public string LocalCurrencyCode
		{
			get
			{
				return string.Empty;
			}
		}

		public bool IsSuppressingErrorMessaging
		{
			get { return false; }
		}

		public bool Autotracking
		{
			get { return true; }
		}

		public void RequestProductList(ProductDefinition[] definitions, Action<ProductListResult> callback)
		{
			// Stored even when the request is refused, so GetProductDetails always sees the latest
			// definitions.
			_currentProducts = definitions;

			Dictionary<string, int> productNames = null;

			//The provider takes a dictionary keyed by product sku rather than the ProductDefinition instances.
			if (definitions != null)
			{
				//Get a list of product skus
				productNames = new Dictionary<string, int>();
				for (int i = 0; i < definitions.Length; i++)
				{
					// Keys are lowercased SKUs, so IDs that differ only in case share one entry;
					// every value is 1.
					productNames[ToSku(definitions[i].ProductId)] = 1;
				}
			}

			// A provider is built only when definitions are given and no request is pending.
			// Otherwise the callback, if any, gets an error result at once and the existing
			// provider is kept.
			if (productNames != null && _productListCallback == null)
			{
				_productListCallback = callback;

				// Each accepted request replaces any earlier provider.
				_provider = new JCStorekitProvider(productNames, this, true, STORE, LICENSE, this.AnalyticsId);

				_provider.AddListener(this);

				_provider.Initialize();
			}
			else if(callback != null)
			{
				callback(new ProductListResult("Product list request already in progress"));
			}
		}

		public string Purchase(StoreProduct item)
		{
			// Returns the SKU sent to the provider. It returns null when the item is null or no
			// provider exists, and in those cases the failure is raised through
			// PurchaseResultEvent before returning.
			string sku = null;

			if(item == null)
			{
				completePurchaseCallback(PurchaseResult.CreateFailure(string.Empty, "Store product not found."));
			}
			else if(_provider == null)
			{
				completePurchaseCallback(PurchaseResult.CreateFailure(string.Empty, "The provider has not been initialized."));
			}
			else
			{
				sku = item.Sku;
				_provider.PurchaseProduct(sku);
			}

			return sku;
		}

		/// <summary>
		/// Gets the standardized SKU for a product ID.
		/// </summary>
		/// <param name="productId">The product ID.</param>
		/// <returns>The SKU used to purchase an IAP product.</returns>
		public string ToSku(string productId)
		{
			// Throws NullReferenceException for a null productId; "Gems_Pack" becomes "gems_pack".
			return productId.ToLowerInvariant();
		}

		public void OnPurchaseSuccess(StorekitProduct product)
		{
			LANVANIA.Log.Debug(this, "on purchase success");

			// A purchase without a receipt object raises no event.
			if (product != null && product.Receipt != null && product.Receipt.ReceiptObject != null)
			{
				LANVANIA.Log.Debug(this, "purchaseSuccessfulEvent: " + product.ProductId);

				var analyticsTransactionId = product.Receipt.AnalyticsTransactionId;

				PurchaseResult purchase = new PurchaseResult(product.ProductId, PurchaseResultType.Succeeded, analyticsTransactionId, product.Receipt.receipt, product.Receipt.receipt, product.Title, DateTime.UtcNow.Ticks, product.Price, product.ProductId);

				// Until the first product list result, the purchase waits in the queue for
				// completeProductListCallback to replay it.
				if (_hasReceivedProductList)
				{
					completePurchaseCallback(purchase);
				}
				else
				{
					//Queue for code that executes when product catalog response is received.
					_deferredPurchases.Add(purchase);
				}
			}
		}

		public void OnPurchaseFail(StorekitProduct product, StorekitPurchaseFailure failureReason, string error)
		{
			LANVANIA.Log.Debug(this, "purchaseFailedEvent: " + error);

			// Used as the result's SKU when the provider reports no product.
			string sku = "unknown";

			if (product != null)
			{
				sku = product.ProductId;
			}

			PurchaseResult purchase = PurchaseResult.CreateFailure(sku, error);
			completePurchaseCallback(purchase);
		}

		public void OnConsumeSuccess(StorekitProduct product)
		{
			// Clears the receipt on the product object; a null product throws.
			product.Receipt = null;
		}

		public void OnConsumeFail(string error, StorekitProduct product)
		{
		}

		public void OnPurchasesRestoreSuccess()
		{
		}

		public void OnPurchasesRestoreFail(string error)
		{
		}

		public void OnInitializeSuccess()
		{
			StoreProduct[] storeProducts = null;

			if (_provider != null)
			{
				List<StorekitProduct> readProducts = _provider.GetAllProducts();

				if (readProducts != null)
				{
					// The array has one slot per provider product; null entries leave null slots.
					storeProducts = new StoreProduct[readProducts.Count];
					StorekitProduct readProduct = null;
					for (int i = 0; i < readProducts.Count; i++)
					{
						readProduct = readProducts[i];

						if(readProduct != null)
						{
							storeProducts[i] = new StoreProduct(readProduct.ProductId, readProduct.Price);
						}
					}
				}
			}

			// If the provider or its product list is null, the result is built from a null array.
			ProductListResult result = new ProductListResult(storeProducts);

			completeProductListCallback(result);
		}

		public void OnInitializeFail(string error)
		{
			LANVANIA.Log.Error(this, "productListRequestFailedEvent: " + error);

			ProductListResult result = new ProductListResult(error);

			completeProductListCallback(result);
		}

		public void OnPurchaseInitiatedFromStore(StorekitProduct product)
		{
		}

		public StorekitProductDetails GetProductDetails(string productId)
		{
			// Returns null until a product list has been requested. After that it returns details
			// even for an unknown productId, which then count only pending bonuses.
			StorekitProductDetails productDetails = null;

			if (_currentProducts != null)
			{
				//Find the product in the our list of current products
				ProductDefinition product=_currentProducts.FirstOrDefault(s => s.ProductId.Equals(productId, StringComparison.OrdinalIgnoreCase));

				//Get the hard rewards for the product

				Dictionary<string,int> rewards=new Dictionary<string, int>();
				List<RedeemableItem> otherItems = new List<RedeemableItem>();

				if (product != null && product.Items!=null)
				{
					for (int i = 0; i < product.Items.Count; ++i)
					{						
						// Each definition item becomes a RedeemableItem; null results add nothing
						// to the totals.
						RedeemableItem item=RedeemableItem.Create(product.Items[i]);

						if (item != null)
						{
							if (item.GetType () == typeof(UnlimitedLivesItem) && ServiceManager.PurchaseService.AreUnlimitedLivesEnabled == false)
							{
								//If an IAP Unlimited Life package is bought when the IAP Unlimited Life isn't enabled
								//The reward items need to be left out from the list
								continue;
							}

							// Amounts of the same type add up: two coin items of 100 and 50 give
							// rewards["coins"] = 150.
							if (!rewards.ContainsKey (item.Type))
							{
								rewards.Add (item.Type, item.Amount);
							}
							else
							{
								rewards [item.Type] += item.Amount;
							}
						}

						// Piggybank and collection-event items also add entries from current
						// state: the piggy bank's coin count, or the active event's upsell
						// rewards.
						if(item.Type == "piggybank")
						{
							otherItems.Add(new HardCurrencyItem(PiggyBankManager.GetCoins()));
						}
						else if(item.Type == "CollectionEventUpsellItem")
						{
							CollectionEvent collectionEvent = CollectionEvent.Get();
							if(collectionEvent != null)
							{
								otherItems.AddRange(RedeemableItem.Create(collectionEvent.UpsellRewards));
							}
						}
					}
				}

				//Check for pending bonuses associated with this iap sku
				List<RedeemableItem> pendingItems = ServiceManager.CRM.GetPendingBonus(productId);
				// Bonuses are looked up by productId as passed in, not lowercased.
				if(pendingItems != null)
				{
					otherItems.AddRange(pendingItems);
				}

				// These extra items merge into the same per-type totals as the definition items.
				for(int i = 0; i < otherItems.Count; ++i)
				{
					RedeemableItem item= otherItems[i];

					if (item != null)
					{
						if (!rewards.ContainsKey (item.Type))
						{
							rewards[item.Type] = item.Amount;
						}
						else
						{
							rewards[item.Type] += item.Amount;
						}

					}
				}

				//Convert the rewards into a list of StorekitItemDetails
				//  1. reward.Balance is the existing user balance. 
				//  2. reward.Amount is the amount the user is buying. 
				//  3. previewBalance is the new virtual balance after the user buys.
				var items=new List<StorekitItemDetails>();

				foreach (string type in rewards.Keys)
				{
					// Each total is rebuilt as a RedeemableItem to read the player's current
					// balance and the item's analytics type.
					RedeemableItem reward = RedeemableItem.Create(type, rewards[type]);
					AnalyticsItemType analyticsItemType = reward.AnalyticsType();
					int previewBalance = reward.Balance;

					// Storable and Durable items preview balance plus amount, while Immediate and
					// Transient keep the balance as is. Example: balance 20 and amount 150 give
					// "170" for Storable and "20" for Immediate.
					if (analyticsItemType == AnalyticsItemType.Durable || analyticsItemType == AnalyticsItemType.Storable)
					{
						previewBalance += reward.Amount;
					}
					
					items.Add(new StorekitItemDetails(reward.Type, reward.Amount.ToString(), previewBalance.ToString()));
				}

				int attempts = 0;
				LevelRecord levelRecord = PlayerState.GetLevelRecord (GameManager.SelectedLevel);
				if (levelRecord != null)
				{
					attempts = levelRecord.Attempts;
				}

				// Reports the level after MaxLevelCompleted clamped by ClampLevelGlobal, the
				// selected level, and the attempts on it (0 when there is no record).
				productDetails = new StorekitProductDetails(GameManager.ClampLevelGlobal(PlayerState.MaxLevelCompleted+1).ToString(), GameManager.SelectedLevel.ToString(),
					attempts.ToString(), items);


			}

			return productDetails;
		}
		#region Private Functionality
		
		/// <summary>
		/// Creates both events. completePurchaseCallback and completeProductListCallback invoke
		/// them without null checks, so Awake must run before any provider callback.
		/// </summary>
		private void Awake()
		{
			Log.Debug(this, "Jam City App Store Awake");

			PurchaseResultEvent = new LANVANIAEvent<PurchaseResult>();
			ProductListResultEvent = new LANVANIAEvent<ProductListResult>();
		}

		private void OnEnable()
		{

		}

		private void OnDisable()
		{

		}

		private void completePurchaseCallback(PurchaseResult result)
		{
			PurchaseResultEvent.Invoke(result);
		}

		private void completeProductListCallback(ProductListResult result)
		{
			// The callback is cleared after one use, which also lets RequestProductList accept a
			// new request.
			if(_productListCallback != null)
			{
				_productListCallback(result);
				_productListCallback = null;
			}

			ProductListResultEvent.Invoke(result);

			if(result != null)
			{
				_hasReceivedProductList = true;

				// Deferred purchases are replayed in arrival order after the list listeners run,
				// then the queue is emptied.
				foreach(var purchase in _deferredPurchases)
				{
					if(purchase != null)
					{
						Log.Debug(this, "Processing deferredPurchase: " + purchase.TransactionId);
						completePurchaseCallback(purchase);
					}
				}
				_deferredPurchases.Clear();
			}
		}

		#endregion
	}
}
