/*
 * Keeps the game's shop in step with the platform store. Update polls for the product list with a
 * growing delay until a non-empty list arrives. GetShopItems merges the configured layout, the
 * product definitions and the store products. Purchase forwards a buy to the store.
 * onPurchaseCompleted audits each result, grants items, shows warning popups when asked to, and
 * calls back the caller whose product matches. Init must run first, because Update requests
 * nothing until it has set _itemsToRequest. Only one caller callback is held at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LANVANIA.Purchasing;
using UnityEngine;

public class PurchaseService : MonoBehaviour, IPurchaseService
{
	#region Private data

	const float REQUEST_INTERVAL_SECONDS = 15f;

	[SerializeField]
	StoreProduct[] _availableProducts;

	ProductDefinition[] _itemsToRequest;

	/// <summary>
	/// Set only by a non-empty successful product list; Update keeps requesting while it is false.
	/// </summary>
	bool _hasReceivedProductList;
	float _nextRequestTime;

	/// <summary>
	/// Taken from the latest Purchase call and applied to whatever result arrives next.
	/// </summary>
	bool _promptErrors;

	PendingPurchaseInfo _pendingPurchase;

	/// <summary>
	/// Static, so it is shared by all instances; nothing here resets it.
	/// </summary>
	static float ErrorRequestInterval = 5f;

	#endregion

	#region Unity

	/// <summary>
	/// Registered once; results raised by the store at any time, including for restored purchases,
	/// come here.
	/// </summary>
	void Awake()
	{
		ServiceManager.AppStore.PurchaseResultEvent.Register(onPurchaseCompleted);
	}

	#endregion

	#region Public methods

	public bool IsSupressingErrorMessaging
	{
		get { return ServiceManager.AppStore.IsSupressingErrorMessaging; }
	}

	public bool AreUnlimitedLivesEnabled
	{
		get
		{
			bool result = false;
			// Needs at least one completed level. The cooldown is then counted from the stored
			// timer, e.g. last 1000, cooldown 3600 and now 4600 gives true.
			if (PlayerState.MaxLevelCompleted > 0)
			{
				long lastPurchasedUtc = PlayerState.GetTimer("unlimitedLivesCooldown");
				long cooldownSeconds = GameConfig.instance.UnlimitedLivesPurchaseCooldownSeconds;
				result = lastPurchasedUtc + cooldownSeconds <= Util.GetUTCSeconds();
			}
			return result;
		}
	}

	public bool Init()
	{
		// Definitions are copied again only when their count changes, which also forces a fresh
		// product list request.
		if (_itemsToRequest == null || _itemsToRequest.Length != GameConfig.instance.Product.ProductDefinitions.Length)
		{
			_hasReceivedProductList = false;
			_itemsToRequest = GameConfig.instance.Product.ProductDefinitions.ToArray();
		}

		// True while a product list is still needed.
		return !_hasReceivedProductList;
	}

	void Update()
	{
		if (!_hasReceivedProductList && Time.time >= _nextRequestTime && _itemsToRequest != null)
		{
			// request product list and user data
			ServiceManager.AppStore.RequestProductList(_itemsToRequest, onProductListReceived);
			ServiceManager.AppStore.RequestUserData();
			// The delay grows each time: 15+5=20 s, then 25, 35 and so on, while the extra part is
			// capped at 300, giving at most 315 s.
			_nextRequestTime = Time.time + REQUEST_INTERVAL_SECONDS + ErrorRequestInterval;
			ErrorRequestInterval = Mathf.Min(300f, ErrorRequestInterval * 2);
		}
	}

	/// <summary>
	/// Builds the list of shop items from the shop layout.
	/// </summary>
	/// <returns>The shop items.</returns>
	public List<ShopProductInfo> GetShopItems()
	{
		var shopItems = new List<ShopProductInfo>();

		var shopLayout = getShopLayout();
		if (shopLayout != null)
		{
			ProductDefinition[] definitions = GameConfig.instance.Product.ProductDefinitions;
			// Before any product list arrives, every lookup below yields null.
			StoreProduct[] availableProducts = _availableProducts ?? new StoreProduct[0];

			foreach (var displayInfo in shopLayout)
			{
				if (displayInfo != null)
				{
					// merge the data from 1) corresponding server and client product lists
					// 2) server and client product lists against the pre-defined store layout
					// and 3) apply localized pricing information from the user's device
					var product =
						availableProducts.FirstOrDefault(s => s.Sku == toSku(displayInfo.ProductId));
					var definition =
						definitions.FirstOrDefault(s => s.ProductId == displayInfo.ProductId);
					// Entries without a definition are skipped; entries whose store product is not
					// found are still added with a null product.
					if (definition != null)
					{
						shopItems.Add(new ShopProductInfo(product, definition, displayInfo));
					}
				}
				else
				{
					Log.Warning(this, "Layout has a null display info");
				}
			}
		}

		return shopItems;
	}

	public string Purchase(StoreProduct product, Action<PurchaseResult> callback, bool promptErrors)
	{
        string requestId = null;

        _promptErrors = promptErrors;

		// A null product is answered directly with DoesntExist; the store is not called and null
		// is returned.
		if (product == null)
		{
			var result = new PurchaseResult(
				string.Empty,
				PurchaseResultType.DoesntExist,
				string.Empty,
				string.Empty,
				string.Empty,
				"Store product is null.",
                0L,
                string.Empty,
                null);

			if (callback != null)
			{
				callback(result);
			}
		}
		else
		{
			// A null callback leaves any earlier pending purchase in place. This is stored before
			// the store call, because the store reports refusals synchronously.
			if (callback != null)
			{
				_pendingPurchase = new PendingPurchaseInfo(product, callback);
			}

			ServiceManager.AuditLogger.AuditPurchaseIntent(product.Sku);
			// Null when the store could not start the purchase.
			requestId = ServiceManager.AppStore.Purchase(product);
		}

        return requestId;
	}

	#endregion

	#region Callbacks

	void onPurchaseCompleted(PurchaseResult result)
	{
		if (result != null)
		{
			Log.Debug(this, "Purchase completed: " + result.ToString());

			// The sku is matched through ToSku. A failure with an empty sku matches nothing and
			// goes to the warning branch.
			var product = _itemsToRequest.FirstOrDefault(r => toSku(r.ProductId) == result.Sku);
			if (product != null)
			{
				string statusToAudit;

				switch (result.Type)
				{
				case PurchaseResultType.Succeeded:
					statusToAudit = PurchaseResultType.Succeeded.ToString();
					// Items are granted here for every succeeded result, including purchases
					// restored from store inventory.
					addToInventory(result.Sku, result.ReceiptData, result.TransactionId, result.TransactionDetails, result.LocalizedPrice, product);

                    // let the server know if this is a client bonus
                    ServiceManager.CRM.GrantPendingBonus(result.TransactionId, result.RequestId, result.Sku);

					var shopLayout = getShopLayout();
					// The last purchase and highest bundle rank are recorded only for products
					// present in the current layout.
					if (shopLayout != null && shopLayout.Any(t => t.ProductId == product.ProductId))
					{
						PlayerState.SetValue("LastPurchaseProductId", product.ProductId);
						PlayerState.SetHighestBundlePurchased(product.GetDynamicRank());
					}

					break;
				case PurchaseResultType.Cancelled:
                {
					statusToAudit = PurchaseResultType.Cancelled.ToString();

						if (_promptErrors)
							GameManager.ActionFSM.PushNext(new ActionWarningMenu(Localizer.Key("popup_purchase_cancelled_title"), Localizer.Key("popup_purchase_cancelled_desc"), WarningController.ButtonCategories.Okay));
						break;
                    }

				case PurchaseResultType.Failed:
					statusToAudit = result.Message;
					ServiceManager.Analytics.AppError("transaction_failure", result.Message);

						if (_promptErrors)
					GameManager.ActionFSM.PushNext(new ActionWarningMenu(Localizer.Key("popup_error_title"), Localizer.Key("popup_purchase_error_desc"), WarningController.ButtonCategories.Okay));
					break;	
				case PurchaseResultType.Initiated:
					statusToAudit = PurchaseResultType.Initiated.ToString();
					break;
				default:
					statusToAudit = "Unknown";
					Log.Warning(this, "Unknown purchase result type: " + result.Type);
						if (_promptErrors)
					GameManager.ActionFSM.PushNext(new ActionWarningMenu(Localizer.Key("popup_error_title"), Localizer.Key("popup_purchase_error_desc"), WarningController.ButtonCategories.Okay));
					break;
				}

				ServiceManager.AuditLogger.AuditTransaction(
					statusToAudit,
					ServiceManager.AppStore.Name,
					result.Sku,
					result.TransactionId,
					result.DateUTCTicks,
					result.Message);
			}
			else
			{
				Log.Warning(this, "Null purchase was completed");
					if (_promptErrors)
				GameManager.ActionFSM.PushNext(new ActionWarningMenu(Localizer.Key("popup_error_title"), Localizer.Key("popup_purchase_error_desc"), WarningController.ButtonCategories.Okay));
			}

			// Only the caller whose product sku matches the result is called back, and only once.
			if (_pendingPurchase != null && _pendingPurchase.Item != null && _pendingPurchase.Item.Sku == result.Sku)
			{
				// execute the callback function
				if (_pendingPurchase.Callback != null)
					_pendingPurchase.Callback(result);

				// cleanup
				_pendingPurchase = null;
			}
		}
	}

	void onProductListReceived(ProductListResult result)
	{
		if (result != null && result.IsSuccess)
		{
			// store latest items for mapping purchase results
			_availableProducts = result.Products;

			// set flag to prevent further requests due to ongoing purchase operations
			if (_availableProducts != null && _availableProducts.Length > 0)
			{
				// An empty or null list leaves the flag false so that Update retries; a failed
				// result keeps the previous products.
				_hasReceivedProductList = true;
			}
			//else leave a chance for reattempt
		}
	}

	#endregion

	#region PlayerState methods

	private void addToInventory(string sku, string receipt, string transactionId, string transactionDetails, string localizedPrice, ProductDefinition item)
	{
		var items = RedeemableItem.Create(item.Items);

		// skip ULL if not supported at this point
		if (!AreUnlimitedLivesEnabled)
		{
			// Unlimited lives items are dropped while AreUnlimitedLivesEnabled is false.
			items.RemoveAll(r => r is UnlimitedLivesItem);
		}

		PlayerState.AddPurchasedProduct(sku, receipt, transactionId, transactionDetails, localizedPrice, items);
	}

	#endregion

	#region Helper methods

	private string toSku(string productId)
	{
		return ServiceManager.AppStore.ToSku(productId);
	}

	private ShopProductDisplayInfo[] getShopLayout()
	{
		ShopProductDisplayInfo[] result;
		// An unknown layout type gives null, and GetShopItems then returns an empty list.
		switch (GameConfig.instance.Product.ShopLayoutType)
		{
		case ShopLayoutType.Standard:
			result = getStandardShopLayout();
			break;
		case ShopLayoutType.Default:
			result = getDefaultShopLayout();
			break;
		case ShopLayoutType.Dynamic:
			result = getDynamicShopLayout();
			break;
		default:
			result = null;
			Log.Warning(this, "Unknown shop layout type: " + GameConfig.instance.Product.ShopLayoutType);
			break;
		}

		if (result != null)
		{
			// remove any bundles from non-compatible app stores
			result = result.Where(i => !i.ExcludedPlatforms.Contains(ServiceManager.AppStore.Name)).ToArray();
		}

		return result;
	}

	private ShopProductDisplayInfo[] getStandardShopLayout()
	{
		return GameConfig.instance.Product.StandardLayoutItems;
	}

	private ShopProductDisplayInfo[] getDefaultShopLayout()
	{
		return GameConfig.instance.Product.DefaultLayoutItems;
	}

	private ShopProductDisplayInfo[] getDynamicShopLayout()
	{
		return GameConfig.instance.Product.DefaultLayoutItems;
	}

	/// <summary>
	/// Returns the store layout score based on the items array and the last purchased bundle. The score will be higher
	/// when the bundle is sitting to the left.
	/// </summary>
	static int getShopLayoutScore(ShopProductDisplayInfo[] items, string lastPurchase)
	{
		// Items closer to the start score higher: with four items and the match at index 1 the
		// score is 3; no match gives 0.
		int maxScore = 0;
		if (items != null)
		{
			for (int i = 0; i < items.Length; i++)
			{
				var info = items[i];
				if (info.ProductId == lastPurchase)
				{
					maxScore = items.Length - i;
					break;
				}
			}
		}
		return maxScore;
	}

	bool areBundlesShown()
	{
		// Finds the highest booster unlock level; e.g. with 10 and 9 levels completed, 9+1 >= 10
		// gives true.
		int lastNeededLevel = 0;
		foreach (BoosterDefinition def in GameConfig.instance.Boosters)
		{
			if (def.UnlockAtLevel > lastNeededLevel)
				lastNeededLevel = def.UnlockAtLevel;
		}

		return (PlayerState.MaxLevelCompleted + 1) >= lastNeededLevel;
	}

	#endregion

	#region Private types

	/// <summary>
	/// Pairs the product being bought with the caller's callback until a result with the same sku
	/// arrives.
	/// </summary>
	private class PendingPurchaseInfo
	{
		public PendingPurchaseInfo(StoreProduct item, Action<PurchaseResult> callback)
		{
			Item = item;
			Callback = callback;
		}

		public StoreProduct Item { get; private set; }

		public Action<PurchaseResult> Callback { get; private set; }
	}

	#endregion
}
