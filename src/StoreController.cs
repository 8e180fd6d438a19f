/*
 * Builds the shop popup from the product list returned by the purchase service and keeps its
 * header in sync while it is open. Init sends a popup analytics event, then initPanel picks one of
 * four layouts from the configured ShopLayoutType. Each layout instantiates row prefabs into two
 * scroll panels: a front "start" panel and a fuller "more deals" panel. Every added row grows its
 * panel's height by a fixed amount. Start subscribes to three world events that drive the currency
 * label and the header's visibility, and OnDestroy removes the same three. Rows get this
 * controller through InitNormal or InitBundle, and a successful piggy bank purchase calls back
 * into OnClose.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using LitJson;

public class StoreController : MonoBehaviour
{
    /// <summary>
    /// Shows the player's hard currency. It is rewritten from PlayerState on every
    /// HARD_CURRENCY_CHANGED event and once in Start.
    /// </summary>
    public Text CurrencyLabel = null;
    public GameObject BundleObjectPrefab = null;
    public GameObject StoreObjectPrefab = null;
	public GameObject PiggyObjectPrefab = null;
    public GameObject StartPanel = null;
    public GameObject MorePanel = null;
    public Canvas StoreHeaderCanvas = null;
    public Canvas StoreCanvas = null;
    /// <summary>
    /// StoreItemController.InitBundle matches these sprites by name against a bundle product's
    /// BundleIcon string.
    /// </summary>
    public Sprite[] BundleIcons = null;

    [Header("StartPanel")]
    public RectTransform StartScrollPanel = null;
	/// <summary>
	/// Hidden in Start for the Standard layout, which puts every row on the start panel.
	/// OnPressMore also hides it once the more panel is shown.
	/// </summary>
	public GameObject	 MoreDealsButton = null;

    [Header("MorePanel")]
    public RectTransform MoreScrollPanel = null;

    [Header("Exchanges")]
    public StoreExchangeItemController ExchangeItemPrefab = null;
    public GameObject                  ExchangePanel      = null;

    /// <summary>
    /// Heights added to a panel's sizeDelta.y per row so the scroll content grows to fit. For
    /// example, one bundle and two normal rows on the start panel add 103 + 38 + 38 = 179.
    /// </summary>
    private const float _bundleHeight   = 103;
    private const float _normalHeight   = 38;
    /// <summary>
    /// Added once to the start panel's height when the exchange panel is shown, not once per
    /// exchange.
    /// </summary>
    private const float _exchangeHeight = 90; 

    private void Start()
    {
        // The UI layer and UI camera are set only when a StoreCanvas is assigned. Without one, the
        // hierarchy keeps its layers.
        if (StoreCanvas != null)
        {
            Util.SetLayerAll(gameObject, LayerMask.NameToLayer("UI"));

            StoreCanvas.worldCamera = CameraManager.GetUICamera();
        }

        // play pop up sound
        SoundManager.PlaySFX("popup_open");

        // These subscriptions pair with the unregistrations in OnDestroy, so the manager stops
        // calling this component once it is gone.
        WorldEventManager.RegisterForEvent(WorldEventType.CHEST_MENU_OPENED, onCardChestMenuOpened);
        WorldEventManager.RegisterForEvent(WorldEventType.CHEST_MENU_CLOSED, onCardChestMenuClosed);
        WorldEventManager.RegisterForEvent(WorldEventType.HARD_CURRENCY_CHANGED, onHardCurrencyChanged);
        // Called directly with a null argument so the label is filled when the popup opens, rather
        // than waiting for the first change event.
        onHardCurrencyChanged(null);

        if (GameConfig.instance.Product.ShopLayoutType == ShopLayoutType.Standard)
        {
            MoreDealsButton.SetActive(false);
        }
    }

    /// <summary>
    /// Entry point for whoever opens the store. It logs the popup with its source menu, then fills
    /// both panels.
    /// </summary>
    public void Init(string sourceMenu)
    {
        string analyticsId = toAnalyticsId(GameConfig.instance.Product.ShopLayoutType);

        ServiceManager.Analytics.AppPopupShowed(analyticsId, sourceMenu);

        initPanel();
    }

    /// <summary>
    /// Populates the panels for the configured layout, then the exchanges. A null product list
    /// shows a warning instead. normalCount and dealsCount count only the copies placed on the
    /// start panel. They cap how many rows the front gets, while the more panel receives every
    /// eligible product.
    /// </summary>
    private void initPanel()
    {
        List<ShopProductInfo> shoppingItems = ServiceManager.PurchaseService.GetShopItems();

        if (shoppingItems != null)
        {
            int normalCount = 0;
            int dealsCount = 0;

            // Standard layout: every product with a definition and items becomes a normal row on
            // the start panel. The more panel is left empty.
            if (GameConfig.instance.Product.ShopLayoutType == ShopLayoutType.Standard)
            {
                for (int i = 0; i < shoppingItems.Count; ++i)
                {
                    ShopProductInfo info = shoppingItems[i];

                    if (info.ProductDefinition != null && info.ProductDefinition.Items != null)
                    {
                        AddNormalItem(info, false);
                        normalCount++;
                    }
                }
            }
            else if (GameConfig.instance.Product.ShopLayoutType == ShopLayoutType.Default)
            {
                // Default layout, first pass: only bundles with boosters go to the more panel. A
                // second copy goes to the start panel only for the product at list index 1, and
                // only while dealsCount is still 0. So the front gets at most one bundle, and gets
                // none if that index is not a boosted bundle.
                for (int i = 0; i < shoppingItems.Count; ++i)
                {
                    ShopProductInfo info = shoppingItems [i];

                    if (info.ProductDefinition != null && info.ProductDefinition.Items != null && info.IsBundle && info.HasBoosters == true)
                    {
                        AddBundleItem(info, true);

                        //Add a few more bundles if this is the only bundle
                        if (dealsCount == 0 && i == 1)
                        {
                            AddBundleItem(info, false);
                            dealsCount++;
                        }
                    }
                }

                // Second pass: non-piggy products that are plain items, or bundles with unlimited
                // lives and no boosters, go to the more panel. The first three such products are
                // also copied to the front.
                for (int i = 0; i < shoppingItems.Count; ++i)
                {
                    ShopProductInfo info = shoppingItems [i];

                    if (info.ProductDefinition != null && info.ProductDefinition.Items != null && info.HasPiggyBank == false)
                    {
                        if (info.IsBundle == false ||
                            (info.HasUnlimitedLives == true && info.HasBoosters == false))
                        {
                            AddNormalItem(info, true);

                            if (normalCount < 3)
                            {
                                AddNormalItem(info, false);
                                normalCount++;
                            }
                        }
                    }
                }
            }
            else if (GameConfig.instance.Product.ShopLayoutType == ShopLayoutType.Dynamic)
            {
                // Dynamic layout: the player's highest purchased bundle rank chooses which bundle
                // and which normal items are copied to the front.
                int highestBundlePurchased = PlayerState.GetHighestBundlePurchased();
                List<ShopProductInfo> bundles = new List<ShopProductInfo>();
                List<ShopProductInfo> normalItems = new List<ShopProductInfo>();

				// A purchasable piggy bank is added to both panels and counts as one deal. That
				// leaves room for only one more front bundle in the loop below.
				if (PiggyBankManager.CanPurchase())
				{
					for (int i = 0; i < shoppingItems.Count; ++i)
					{
						ShopProductInfo info = shoppingItems[i];
						if (info.ProductDefinition != null && info.ProductDefinition.Items != null && info.HasPiggyBank)
						{
							AddPiggyBankItem(info, false);
							AddPiggyBankItem(info, true);
							dealsCount++;
						}
					}
				}

                // Non-piggy products are split into boosted bundles and normal items first, so
                // each group can be handled with its own rank rules.
                for (int i = 0; i < shoppingItems.Count; ++i)
                {
                    ShopProductInfo info = shoppingItems[i];

                    if (info.ProductDefinition != null && info.ProductDefinition.Items != null && info.HasPiggyBank == false)
                    {
                        if (info.IsBundle && info.HasBoosters == true)
                        {
                            bundles.Add(info);
                        }
                        else if (info.IsBundle == false ||
                            (info.HasUnlimitedLives == true && info.HasBoosters == false))
                        {
                            normalItems.Add(info);
                        }
                    }
                }

                for (int i = 0; i < bundles.Count; ++i)
                {
                    ShopProductInfo info = bundles[i];

                    AddBundleItem(info, true);

                    //Add a few more bundles if this is the only bundle
                    if (dealsCount <= 1) // count will be 1 after a piggy bank is added
                    {
                        // With no piggy bank, a bundle whose rank equals the highest purchased is
                        // copied to the front, and so is the last bundle. For ranks 1,2,3 with
                        // highest 2, bundles 2 and 3 both reach the front. With a piggy bank
                        // already counted, the first match takes the one remaining slot.
                        if (info.ProductDefinition.GetDynamicRank() == highestBundlePurchased || i == bundles.Count - 1)
                        {
                            AddBundleItem(info, false);
                            dealsCount++;
                        }
                    }
                }

                int dynamicLayoutNumStandardItems = GameConfig.instance.Product.DynamicLayoutNumStandardItems;

                for (int i = 0; i < normalItems.Count; ++i)
                {
                    ShopProductInfo info = normalItems[i];

                    AddNormalItem(info, true);

                    // maxRank keeps the threshold low enough that enough higher-ranked items can
                    // remain. For example, 6 items with 3 standard slots give maxRank 4, so a
                    // highest rank of 5 is clamped to 4. The clamp happens after the bundle loop,
                    // so bundle selection used the unclamped rank.
                    int maxRank = normalItems.Count - (dynamicLayoutNumStandardItems - 1);

                    highestBundlePurchased = Mathf.Clamp(highestBundlePurchased, 1, maxRank);

                    // Items at or above the clamped rank are copied to the front until
                    // dynamicLayoutNumStandardItems copies exist.
                    if (normalCount < dynamicLayoutNumStandardItems &&
                        info.ProductDefinition.GetDynamicRank() >= highestBundlePurchased)
                    {
                        AddNormalItem(info, false);
                        normalCount++;
                    }
                }
            }
            else
            {
                //Add a bundle for the front of the Store, then add a normal item for the bottom
                for (int i = 0; i < shoppingItems.Count; ++i)
                {
                    ShopProductInfo info = shoppingItems [i];

                    // Piggy bank products are shown as bundle rows on the more panel only. Each
                    // still counts as a deal, which blocks the front bundle below.
                    if (info.ProductDefinition != null && info.ProductDefinition.Items != null && info.HasPiggyBank == true)
                    {
                        AddBundleItem(info, true);
                        dealsCount++;
                    }
                }

                for (int i = 0; i < shoppingItems.Count; ++i)
                {
                    ShopProductInfo info = shoppingItems[i];

                    // Unlike the other layouts, every bundle is accepted here, with no booster
                    // filter. The first one reaches the front only if no piggy bank was counted.
                    if (info.ProductDefinition != null && info.ProductDefinition.Items != null && info.IsBundle)
                    {
                        AddBundleItem(info, true);

                        //Add a few more bundles if this is the only bundle
                        if (dealsCount <= 0)
                        {
                            AddBundleItem(info, false);
                            dealsCount++;
                        }
                    }
                }

                for (int i = 0; i < shoppingItems.Count; ++i)
                {
                    ShopProductInfo info = shoppingItems[i];
                    // Plain non-piggy items go to the more panel, and the first three are also
                    // copied to the front.
                    if (info.ProductDefinition != null && info.ProductDefinition.Items != null &&
                        info.IsBundle == false && info.HasPiggyBank == false)
                    {
                        AddNormalItem(info, true);

                        if (normalCount < 3)
                        {
                            AddNormalItem(info, false);
                            normalCount++;
                        }
                    }
                }
            }

            // The exchange panel is shown only when cards are enabled, the card tutorial has
            // reached step 3, the game is not on the board, and the config lists at least one
            // exchange. In every other case it is hidden.
            if (ExchangePanel != null)
            {
                InventoryExchange[] exchanges = GameConfig.instance.Product.ShopExchanges;

                // check if cards are enabled and the player has unlocked them
                if (GameConfig.instance.Mode.CardsEnabled   &&
                    PlayerState.GetCardTutorialStep() >= 3  &&
                    GameManager.State != GameState.BOARD    &&
                    exchanges != null && exchanges.Length > 0)
                {
                    ExchangePanel.SetActive(true);

                    for (int i = 0; i < exchanges.Length; ++i)
                    {
                        InventoryExchange exchange = exchanges[i];
                        addExchange(exchange);
                    }

                    // The start panel grows by one fixed exchange height, whatever the number of
                    // exchanges added.
                    if (StartScrollPanel != null)
                    {
                        StartScrollPanel.sizeDelta = new Vector2(StartScrollPanel.sizeDelta.x, StartScrollPanel.sizeDelta.y + _exchangeHeight);
                    }
                }
                else
                {
                    ExchangePanel.SetActive(false);
                }
            }
        }
        else 
        {
            // Reached when the purchase service returns no list. A missing DeviceManager is
            // treated the same as being offline.
            if (DeviceManager.instance == null || DeviceManager.instance.IsConnectedToNetwork == false)
            {
                MenuManager.ShowWarning(Localizer.Key("warning"), Localizer.Key("popup_no_connection_desc"));
            }
            else
            {
                MenuManager.ShowWarning(Localizer.Key("warning"), Localizer.Key("popup_connection_error_desc"));
            }
        }
    }

    /// <summary>
    /// Creates one exchange row under the exchange panel. Nothing is created if the exchange,
    /// prefab or panel is null.
    /// </summary>
    private void addExchange(InventoryExchange exchange)
    {
        if (exchange != null && ExchangeItemPrefab != null && ExchangePanel != null)
        {
            StoreExchangeItemController item = Instantiate<StoreExchangeItemController>(ExchangeItemPrefab);
            item.transform.SetParent(ExchangePanel.transform);
            // SetParent keeps world scale by default, so local scale is reset to match the panel.
            item.transform.localScale = Vector3.one;
            item.Init(exchange);
        }
    }

    /// <summary>
    /// Creates one normal row. moreDealsPanel chooses the more panel (true) or the start panel
    /// (false), and that panel grows by _normalHeight. If a prefab, panel or StoreItemController
    /// component is missing, nothing is added, though the caller's counters still advance.
    /// </summary>
    private void AddNormalItem(ShopProductInfo product, bool moreDealsPanel = true)
    {
        if (StoreObjectPrefab != null && MoreScrollPanel != null && StartScrollPanel != null)
        {
            GameObject itemObject = GameObject.Instantiate(StoreObjectPrefab) as GameObject;

            if (itemObject != null)
            {
                StoreItemController item = itemObject.GetComponent<StoreItemController>();

                if (item != null)
                {
                    if (moreDealsPanel == true)
                    {
                        item.transform.SetParent(MoreScrollPanel.transform);
                        MoreScrollPanel.sizeDelta = new Vector2(MoreScrollPanel.sizeDelta.x, MoreScrollPanel.sizeDelta.y + _normalHeight);
                    }
                    else
                    {
                        item.transform.SetParent(StartScrollPanel.transform);
                        StartScrollPanel.sizeDelta = new Vector2(StartScrollPanel.sizeDelta.x, StartScrollPanel.sizeDelta.y + _normalHeight);
                    }

                    // Initialised after parenting. Local scale and rotation are then reset because
                    // SetParent keeps world values by default.
                    item.InitNormal(product, this);
                    item.transform.localScale = Vector3.one;
                    item.transform.localRotation = Quaternion.identity;
                }
            }
        }
    }

    /// <summary>
    /// Same flow as AddNormalItem, but uses the bundle prefab, InitBundle and _bundleHeight.
    /// </summary>
    private void AddBundleItem(ShopProductInfo product, bool moreDealsPanel = true)
    {
        if (BundleObjectPrefab != null && MoreScrollPanel != null && StartScrollPanel != null)
        {
            GameObject itemObject = GameObject.Instantiate(BundleObjectPrefab) as GameObject;

            if (itemObject != null)
            {
                StoreItemController item = itemObject.GetComponent<StoreItemController>();

                if (item != null)
                {
                    if (moreDealsPanel == true)
                    {
                        item.transform.SetParent(MoreScrollPanel.transform);
                        MoreScrollPanel.sizeDelta = new Vector2(MoreScrollPanel.sizeDelta.x, MoreScrollPanel.sizeDelta.y + _bundleHeight);
                    }
                    else
                    {
                        item.transform.SetParent(StartScrollPanel.transform);
                        StartScrollPanel.sizeDelta = new Vector2(StartScrollPanel.sizeDelta.x, StartScrollPanel.sizeDelta.y + _bundleHeight);
                    }

                    item.InitBundle(product, this);
                    item.transform.localScale = Vector3.one;
                    item.transform.localRotation = Quaternion.identity;
                }
            }
        }
    }

    /// <summary>
    /// Uses the piggy prefab with bundle height and InitBundle. InitBundle detects HasPiggyBank and
    /// switches to the piggy display with its timer.
    /// </summary>
    private void AddPiggyBankItem(ShopProductInfo product, bool moreDealsPanel = true)
    {
        if (BundleObjectPrefab != null && MoreScrollPanel != null && StartScrollPanel != null)
        {
            GameObject itemObject = GameObject.Instantiate(PiggyObjectPrefab) as GameObject;

            if (itemObject != null)
            {
                StoreItemController item = itemObject.GetComponent<StoreItemController>();

                if (item != null)
                {
                    if (moreDealsPanel == true)
                    {
                        item.transform.SetParent(MoreScrollPanel.transform);
                        MoreScrollPanel.sizeDelta = new Vector2(MoreScrollPanel.sizeDelta.x, MoreScrollPanel.sizeDelta.y + _bundleHeight);
                    }
                    else
                    {
                        item.transform.SetParent(StartScrollPanel.transform);
                        StartScrollPanel.sizeDelta = new Vector2(StartScrollPanel.sizeDelta.x, StartScrollPanel.sizeDelta.y + _bundleHeight);
                    }

                    item.InitBundle(product, this);
                    item.transform.localScale = Vector3.one;
                    item.transform.localRotation = Quaternion.identity;
                }
            }
        }
    }

    /// <summary>
    /// Swaps the front view for the full list. It needs both the button and the more panel, while
    /// the start panel is optional.
    /// </summary>
    public void OnPressMore()
    {
        if (MoreDealsButton != null && MorePanel != null)
        {
            SoundManager.PlaySFX("button_press");

            MorePanel.SetActive(true);
            MoreDealsButton.SetActive(false);
            if(StartPanel != null)
            {
                StartPanel.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Reached from the close button and from StoreItemController after a successful piggy bank
    /// purchase. The guard skips everything once this object is null or destroyed, so the event,
    /// sound, menu pop and analytics do not run for a dead menu.
    /// </summary>
    public void OnClose()
    {
        if (Util.IsNullOrDestroyed(this.gameObject) == false)
        {
            WorldEventManager.TriggerEvent(WorldEventType.STORE_CLOSED);

            // play pop up close sound
            SoundManager.PlaySFX("popup_close");

            MenuManager.PopMenu(this.gameObject);
            ServiceManager.Analytics.AppPopupClicked("StoreMenu", ClickType.close);
        }
    }

    /// <summary>
    /// The event argument is ignored, and the current value is always read from PlayerState.
    /// </summary>
    private void onHardCurrencyChanged(object param)
    {
        if (CurrencyLabel != null)
        {
            CurrencyLabel.text = PlayerState.GetHardCurrency().ToString();
        }
    }

    // hide store header when chest pop up opened (otherwise it renders over the top of it)
    private void onCardChestMenuOpened(object param)
    {
        if (StoreHeaderCanvas != null)
        {
            StoreHeaderCanvas.gameObject.SetActive(false);
        }
    }

    // show back store header when chest pop up closed
    private void onCardChestMenuClosed(object param)
    {
        if (StoreHeaderCanvas != null)
        {
            StoreHeaderCanvas.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Cancels any LeanTween tweens on this object and removes the three subscriptions made in
    /// Start.
    /// </summary>
    void OnDestroy()
    {
        LeanTween.cancel(this.gameObject);
        WorldEventManager.UnRegisterForEvent(WorldEventType.HARD_CURRENCY_CHANGED, onHardCurrencyChanged);
        WorldEventManager.UnRegisterForEvent(WorldEventType.CHEST_MENU_OPENED, onCardChestMenuOpened);
        WorldEventManager.UnRegisterForEvent(WorldEventType.CHEST_MENU_CLOSED, onCardChestMenuClosed);
    }

    /// <summary>
    /// Maps the layout to its analytics popup id. An unlisted layout logs a warning and yields an
    /// empty string.
    /// </summary>
    private string toAnalyticsId(ShopLayoutType type)
    {
        string ret = string.Empty;

        switch (GameConfig.instance.Product.ShopLayoutType)
        {
            case ShopLayoutType.Standard:
                ret = "coin_store_standard";
                break;
            case ShopLayoutType.Default:
                ret = "coin_store_default";
                break;
            case ShopLayoutType.Dynamic:
                ret = "coin_store_dynamic";
                break;
            default:
                Log.Warning(this, "Unknown shop layout type: " + type);
                break;
        }

        return ret;
    }
}
