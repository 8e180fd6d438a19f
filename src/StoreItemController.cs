/*
 * One shop row: a normal item, a bundle, or a piggy bank shown as a bundle. StoreController
 * creates it and calls InitNormal or InitBundle once after parenting. Those calls store the
 * product and controller, fill the labels, icons and colours, and subscribe to world events.
 * OnPress starts a purchase behind a waiting menu. OnPurchaseCompleted hides that menu and reacts
 * to the result type. The HARD_CURRENCY_CHANGED subscription refreshes the unlimited-lives icon,
 * TICK refreshes the piggy timer, and both are removed in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;
using System; 
using System.Collections.Generic;

public class StoreItemController : MonoBehaviour 
{
    public Text TimerLabel = null;
	public Text BadgeLabel = null;
    public Image ButtonImage = null;
    public Text PriceLabel = null;
    public GameObject SpecialGlowObject = null;
    public GameObject UnlimitedLivesIcon = null;

    [Header("Bundle Item")]
    public Text BundleTitleLabel = null;
    public Text BundlePriceLabel = null;
    public Image BundleIcon = null;
    public RectTransform BundleContentsPanel = null;
    public IconAndLabelObject[] BundleContents = null;

    [Header("Normal Item")]
    public Text NormalCountLabel = null;
    public Image NormalIcon = null;

    [Header("Piggy Bank")]
    public GameObject[] PiggyBankIcons = null;

    /// <summary>
    /// Passed to the waiting menu shown while a purchase is in progress.
    /// </summary>
    [SerializeField] private float _timeoutSeconds = 30;

    /// <summary>
    /// Set by InitNormal or InitBundle. While it is null, OnPress does nothing and RefreshLivesIcon
    /// leaves the icon alone.
    /// </summary>
    private ShopProductInfo _product;
    private StoreController _storeController;

    /// <summary>
    /// Highlighted products get the yellow button and the glow, and all others get green.
    /// </summary>
    private Color DealYellow = new Color (1f, 0.78f, 0f);
    private Color NormalGreen = new Color (0f, 0.9f, 0f);

    /// <summary>
    /// The bundle contents panel height is 23 + (rows - 1) * 18, so three rows give 23 + 36 = 59.
    /// </summary>
    private const float _bundleStartSize = 23f;
    private const float _bundleItemHeight = 18f;

    /// <summary>
    /// The count label shows only the first redeemable item's amount.
    /// </summary>
    public void InitNormal(ShopProductInfo product, StoreController controller)
    {
        _product = product;
        _storeController = controller;

        if (_product != null)
        {
            if (NormalCountLabel != null && product.RedeemableItems.Count > 0)
            {
                NormalCountLabel.text = product.RedeemableItems[0].Amount.ToString();
            }

            RefreshLivesIcon();

            if (PriceLabel != null)
            {
                PriceLabel.text = product.GetDisplayPrice();
            }

            if (ButtonImage != null)
            {
                if (product.DisplayInfo.IsHighlighted == true)
                {
                    ButtonImage.color = DealYellow;
                }
                else
                {
                    ButtonImage.color = NormalGreen;
                }
            }

            if (SpecialGlowObject != null)
            {
                SpecialGlowObject.SetActive(product.DisplayInfo.IsHighlighted);
            }

            if (TimerLabel != null)
            {
            }

            // The label's parent is activated as well, so the badge's container appears only when
            // the product has badge text.
            if (BadgeLabel != null && !string.IsNullOrEmpty(product.DisplayInfo.BadgeInfo) == true)
            {
                BadgeLabel.text = Localizer.Key(product.DisplayInfo.BadgeInfo);
                BadgeLabel.transform.parent.gameObject.SetActive(true);
            }

            // Keeps the unlimited-lives icon current after currency changes.
            WorldEventManager.RegisterForEvent(WorldEventType.HARD_CURRENCY_CHANGED, RefreshLivesIcon);
        }            
    }

    /// <summary>
    /// product must be non-null here, because HasPiggyBank is read before the null check below.
    /// </summary>
    public void InitBundle(ShopProductInfo product, StoreController controller)
    {
        _product = product;
        _storeController = controller;

        bool isPiggyBank = product.HasPiggyBank;

        // A piggy bank row picks its tier icon and subscribes to TICK so its countdown keeps
        // updating.
        if (isPiggyBank)
        {
            UpdatePiggy();
            WorldEventManager.RegisterForEvent (WorldEventType.TICK, onTick);
        }

        if (BundleContents != null && BundleContentsPanel != null && product != null && product.RedeemableItems != null)
        {
            int newSize = 0;
            List<RedeemableItem> items = product.RedeemableItems;
            int length = items.Count;
            // Walks the fixed content slots. Slots beyond the product's item count are hidden, and
            // the slot count caps how many items are shown.
            for (int j = 0; j < BundleContents.Length; j++)
            {
                if (j < length)
                {
                    RedeemableItem item = items [j];
                    IconAndLabelObject contentsText = BundleContents [j];

                    if (isPiggyBank)
                    {
                        // A piggy bank slot shows the coins currently banked instead of the item's
                        // amount.
                        contentsText.Label.text = ((int)PiggyBankManager.GetCoins()).ToString();
                    }
                    else
                    {
                        contentsText.Label.text = item.Amount.ToString();
                    }

                    contentsText.Icon.sprite = item.GetRewardSprite();

                    newSize++;
                }
                else
                {
                    BundleContents [j].gameObject.SetActive(false);
                }

                if (isPiggyBank == false)
                {
                    // Uses the number of slots filled so far, so after the last pass the height
                    // matches all shown items. For example, 2 items in 4 slots gives 23 + 18 = 41.
                    // Piggy rows keep the prefab's height.
                    BundleContentsPanel.sizeDelta = new Vector2(BundleContentsPanel.sizeDelta.x, _bundleStartSize + (newSize - 1) * _bundleItemHeight);
                }
            }

			if (TimerLabel != null)
			{
				if (isPiggyBank)
				{
					// Only piggy rows show the timer container, starting from the current time
					// left.
					TimerLabel.transform.parent.gameObject.SetActive(true);
					long t = PiggyBankManager.TimeLeft();
					TimerLabel.text = Util.GetTimerString(TimeSpan.FromSeconds(t));
				}
			}

            if (BundleTitleLabel != null && product.ProductDefinition != null && 
                string.IsNullOrEmpty(product.ProductDefinition.Title) == false)
            {
                BundleTitleLabel.text = Localizer.Key(product.ProductDefinition.Title);
            }

            if (BundlePriceLabel != null)
            {
                BundlePriceLabel.text = product.GetDisplayPrice();
            }

            RefreshLivesIcon();

            // Piggy rows skip the icon lookup. A sprite whose name equals the product's BundleIcon
            // becomes the icon and gets a particle effect attached.
            if (BundleIcon != null && _storeController != null && _storeController.BundleIcons != null &&
                _storeController.BundleIcons.Length > 0 && !isPiggyBank && product.ProductDefinition != null)
            {
                foreach (Sprite sprite in _storeController.BundleIcons)
                {
                    if (sprite.name == product.ProductDefinition.BundleIcon)
                    {
                        BundleIcon.sprite = sprite;

                        if (sprite != null)
                        {
                            GameObject particle = SpawnBundleEffect(sprite.name, Vector3.zero);

                            if (particle != null)
                            {
                                // Assigning transform.parent keeps the world pose, so the local
                                // position and rotation are zeroed to centre the effect on the
                                // icon.
                                particle.transform.parent = BundleIcon.transform;
                                particle.transform.localPosition = Vector3.zero;
                                particle.transform.localRotation = Quaternion.identity;
                            }
                        }
                    }
                }
            }

            WorldEventManager.RegisterForEvent(WorldEventType.HARD_CURRENCY_CHANGED, RefreshLivesIcon);
        }
    }

    /// <summary>
    /// Chooses the tier from the highest threshold down: MaxCoins gives 3, gold gives 2, silver
    /// gives 1, and anything lower gives 0. With silver 100, gold 500, max 1000 and 600 coins,
    /// index 2 is chosen. Only the icon at that index is active.
    /// </summary>
    private void UpdatePiggy()
    {
        if (PiggyBankIcons != null)
        {
            int index = 0;
            int coins = PiggyBankManager.GetCoins();

            if (coins >= GameConfig.instance.PiggyBank.MaxCoins)
            {
                // max
                index = 3;
            }
            else if (coins >= GameConfig.instance.PiggyBank.GoldThresholdAmount)
            {
                // gold
                index = 2;
            }
            else if (coins >= GameConfig.instance.PiggyBank.SilverThresholdAmount)
            {
                // silver
                index = 1;
            }
            else
            {
                // normal
                index = 0;
            }

            for (int i = 0; i < PiggyBankIcons.Length; i++)
            {
                PiggyBankIcons[i].SetActive(i == index);
            }
        }
    }

    /// <summary>
    /// Re-reads the remaining time on every tick, and the event argument is unused.
    /// </summary>
    private void onTick(object param = null)
    {
        if (TimerLabel != null)
        {
            long timeLeft = PiggyBankManager.TimeLeft();
            TimerLabel.text = Util.GetTimerString( TimeSpan.FromSeconds(timeLeft));
        }
    }

    /// <summary>
    /// Maps a bundle sprite name to one of seven bundle effects. A null or unlisted name falls back
    /// to the first effect.
    /// </summary>
    public GameObject SpawnBundleEffect(string bundleName, Vector3 position)
    {
        EffectController effect = null;

        if (bundleName != null)
        {
            switch (bundleName)
            {
                case "shop_bundles_1":
                    effect = ParticleManager.instance.CreateEffect(ParticleManager.instance.BundleEffect1, position);
                    break;

                case "shop_bundles_2":
                    effect = ParticleManager.instance.CreateEffect(ParticleManager.instance.BundleEffect2, position);
                    break;

                case "shop_bundles_3":
                    effect = ParticleManager.instance.CreateEffect(ParticleManager.instance.BundleEffect3, position);
                    break;

                case "shop_bundles_4":
                    effect = ParticleManager.instance.CreateEffect(ParticleManager.instance.BundleEffect4, position);
                    break;

                case "shop_bundles_5":
                    effect = ParticleManager.instance.CreateEffect(ParticleManager.instance.BundleEffect5, position);
                    break;

                case "shop_bundles_6":
                    effect = ParticleManager.instance.CreateEffect(ParticleManager.instance.BundleEffect6, position);
                    break;

                case "shop_bundles_7":
                    effect = ParticleManager.instance.CreateEffect(ParticleManager.instance.BundleEffect7, position);
                    break;

                default:
                    effect = ParticleManager.instance.CreateEffect(ParticleManager.instance.BundleEffect1, position);
                    break;
            }
        }
        else
        {
            effect = ParticleManager.instance.CreateEffect(ParticleManager.instance.BundleEffect1, position);
        }

        return effect.gameObject;
    }

    /// <summary>
    /// Offline players get a warning and no purchase. Otherwise the waiting menu is shown before
    /// the purchase starts, and OnPurchaseCompleted is the callback. The analytics click is logged
    /// only when a StoreProduct exists.
    /// </summary>
    public void OnPress()
    {
        if (_product != null)
        {
            if (DeviceManager.instance == null || DeviceManager.instance.IsConnectedToNetwork == false)
            {
				MenuManager.ShowWarning(Localizer.Key("popup_error_title"),Localizer.Key("popup_no_connection_desc"));
            }
            else
            { 
                // open "waiting" menu
                MenuManager.ShowWaitingMenu(_timeoutSeconds);

                if (_product.StoreProduct != null)
                {
                    ServiceManager.Analytics.AppPopupClicked("StoreMenu", _product.StoreProduct.Sku, ClickType.buy);
                }

                ServiceManager.PurchaseService.Purchase(_product.StoreProduct, OnPurchaseCompleted, false);
            }
        }
    }

    /// <summary>
    /// The optional argument lets this serve as an event handler. The icon is shown only when the
    /// product grants unlimited lives and the purchase service reports them as enabled.
    /// </summary>
    private void RefreshLivesIcon(object param = null)
    {
        if (UnlimitedLivesIcon != null && _product != null)
        {
            UnlimitedLivesIcon.SetActive(_product.HasUnlimitedLives && ServiceManager.PurchaseService.AreUnlimitedLivesEnabled);
        }
    }

    /// <summary>
    /// The waiting menu is hidden first for every result. On success, unlimited lives start their
    /// cooldown timer and a piggy bank purchase closes the store. A suppressed failure matches none
    /// of the later branches, so it shows nothing. Result types not listed here also show nothing.
    /// </summary>
    public void OnPurchaseCompleted(PurchaseResult result) 
    {
        // close "waiting" menu
        MenuManager.HideWaitingMenu();

        if (result.Type == PurchaseResultType.Succeeded)
        {
            if (_product.HasUnlimitedLives)
            {
                PlayerState.SetTimer("unlimitedLivesCooldown");
            }

            if (_product.HasPiggyBank && _storeController != null)
            {
                _storeController.OnClose();
            }

            SoundManager.PlaySFX("coins_bought");
            SoundManager.PlaySFX("sparkle");
        }
        else if (ServiceManager.PurchaseService.IsSupressingErrorMessaging == false && result.Type == PurchaseResultType.Failed)
        {
            // render error dialog unless supressing error messaging
            if (DeviceManager.instance == null || DeviceManager.instance.IsConnectedToNetwork == false)
            {
				MenuManager.ShowWarning(Localizer.Key("warning"),Localizer.Key("popup_no_connection_desc"));
            }
            else
            {
				MenuManager.ShowWarning(Localizer.Key("popup_error_title"),Localizer.Key("popup_purchase_error_desc"));
            }
        }
        else if (result.Type == PurchaseResultType.Cancelled)
        {
			MenuManager.ShowWarning(Localizer.Key("popup_purchase_cancelled_title"),Localizer.Key("popup_purchase_cancelled_desc"));
        }
        else if (result.Type == PurchaseResultType.Initiated)
        {
			MenuManager.ShowWarning(Localizer.Key("popup_purchase_pending_title"),Localizer.Key("popup_purchase_pending_desc"));
        }
        else if (result.Type == PurchaseResultType.DoesntExist)
        {
            MenuManager.ShowWarning(Localizer.Key("popup_error_title"), Localizer.Key("popup_no_product_description"));
        }
    }

    /// <summary>
    /// Removes both subscriptions so the managers stop calling this row after it is destroyed.
    /// </summary>
    void OnDestroy()
    {
        WorldEventManager.UnRegisterForEvent(WorldEventType.TICK, onTick);
        WorldEventManager.UnRegisterForEvent(WorldEventType.HARD_CURRENCY_CHANGED, RefreshLivesIcon);
    }
}
