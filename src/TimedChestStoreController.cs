using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Responsible for controling the timed chest store menu
/// </summary>
public class TimedChestStoreController : MonoBehaviour
{
    /// <summary>
    /// Animator for the menu animations
    /// </summary>
    public Animator MainAnim;
    
    /// <summary>
    /// Canvas to show the menu
    /// </summary>
    public Canvas MainCanvas;

    /// <summary>
    /// Main panel to turn on and off
    /// </summary>
    public GameObject MainPanel;

    /// <summary>
    /// The 3D locator to visualize the low tier chest
    /// </summary>
    public Transform ChestLocator1;

    /// <summary>
    /// The 3D locator to visualize the mid tier chest
    /// </summary>
    public Transform ChestLocator2;

    /// <summary>
    /// The 3D locator to visualize the high tier chest
    /// </summary>
    public Transform ChestLocator3;

    /// <summary>
    /// The cooldown timer label for the low tier chest
    /// </summary>
    public Text LowChestLabel;

    /// <summary>
    /// The mid tier chest cost label
    /// </summary>
    public Text MidChestLabel;

    /// <summary>
    /// The high tier chest cost label
    /// </summary>
    public Text HighChestLabel;

    /// <summary>
    /// The amount of coins the player has
    /// </summary>
    public Text BankLabel;

    /// <summary>
    /// The low tier chest button to enable and disable
    /// </summary>
    public Button LowChestButton;

    private InventoryExchange _mediumExchange;
    private InventoryExchange _highExchange;

    private bool _isNotificationCheckPending = false;

    // Use this for initialization
    void Start ()
    {
        Init();
	}
	
    public void Init()
    {
        // The camera stays locked while this menu is open. CloseButtonPressed unlocks it, and so
        // does openChestAndClose when no chests are left.
        CameraManager.Lock(true);
        SoundManager.PlaySFX("pre_game_menu_in");

        if (MainCanvas != null)
        {
            MainCanvas.worldCamera = CameraManager.GetCamera();
        }

        //Go get the visualizer of the chests
        loadChest(ChestType.ChestLowTier, ChestLocator1, 46f);
        // Each tier gets its own scale (46, 42, 72) to fit its locator on screen.
        loadChest(ChestType.ChestMediumTier, ChestLocator2, 42f);
        loadChest(ChestType.ChestHighTier, ChestLocator3, 72f);

        // Costs are read from GameConfig once per Init and also feed the purchase calls.
        _mediumExchange = GameConfig.instance.AddMediumChest;
        _highExchange = GameConfig.instance.AddHighChest;

        if (MidChestLabel != null)
        {
            MidChestLabel.text = _mediumExchange.Cost.ToString();            
        }

        if(HighChestLabel != null)
        {
            HighChestLabel.text = _highExchange.Cost.ToString();
        }

        //Update the cooldown timer and coins
        WorldEventManager.RegisterForEvent(WorldEventType.TICK, onTick);
        WorldEventManager.RegisterForEvent(WorldEventType.HARD_CURRENCY_CHANGED, onHardCurrencyChanged);

        // Called directly once so the timer and coin labels are filled before the first event.
        onTick();
        onHardCurrencyChanged();
    }

    /// <summary>
    /// Called when the timed chest button is pressed
    /// </summary>
    public void LowChestButtonPressed()
    {
        bool chestReady = PlayerState.GetTimedChestReady();
        if (chestReady)
        {
            if (DeviceManager.instance != null && DeviceManager.instance.IsConnectedToNetwork)
            {
                // The chest is granted only with a network connection and a valid clock, because
                // the cooldown restarts from the current UTC seconds.
                if (ServiceManager.M3AClient.IsClockValid)
                {
                    // This runs before the chest is earned, so the chest count checked inside
                    // excludes this chest.
                    openChestAndClose();

                    PlayerState.EarnedCardChest(ChestType.ChestLowTier, ChestSource.timed);
                    PlayerState.SetTimedChestTimestamp(Util.GetUTCSeconds());
                    // Clearing the ready flag stops a second press from collecting again before
                    // the cooldown is re-read.
                    PlayerState.SetTimedChestReady(false);
                    GameManager.ActionFSM.Chain(new ActionCardChestCheck());
                    GameManager.ActionFSM.PushChain(true);

                    // The chest notification check is deferred until the menu closes.
                    _isNotificationCheckPending = true;
                }
                else
                {
                    MenuManager.ShowWarning(Localizer.Key("warning"), Localizer.Key("check_time"));
                    Log.Warning(typeof(TimedChestBadgeController), "M3AClient IsClockValid failed when collecting Timed Chest");
                    ServiceManager.M3AClient.LogCheater("Potential cheater: TimedChestCollect called when clock is not valid. {0}", PlayerState.GetTimedChestTimestamp().ToString());
                }
            }
            else
            {
                MenuManager.ShowWarning(Localizer.Key("warning"), Localizer.Key("popup_no_connection_desc"));
            }
        }

        SoundManager.PlaySFX("chest_purchase");
    }

    /// <summary>
    /// Called when the 2nd chest button is pressed
    /// </summary>
    public void MediumChestButtonPressed()
    {
        exchangeForChest(_mediumExchange);
        SoundManager.PlaySFX("chest_purchase");
    }

    /// <summary>
    /// Called when the 3rd chest button is pressed.
    /// </summary>
    public void HighChestButtonPressed()
    {
        exchangeForChest(_highExchange);
        SoundManager.PlaySFX("chest_purchase");
    }

    /// <summary>
    /// Closes the chest menu.
    /// </summary>
    public void CloseButtonPressed()
    {
        SoundManager.PlaySFX("button_press");

        GameManager.State = GameState.WORLD;
        CameraManager.Lock(false);

        if (_isNotificationCheckPending)
        {
            // Queued only if a timed chest was collected during this visit.
            GameManager.ActionFSM.PushNext(new ActionNotifyChestCheck());
        }

        MenuManager.PopMenu(gameObject);
    }

    /// <summary>
    /// Called after the player closes the card chest open pop-up.
    /// </summary>
    /// <param name="param"></param>
    private void OnChestClosed(object param = null)
    {
        if (MainPanel != null)
        {
            MainPanel.SetActive(true);
        }

        // One-shot handler: it removes itself so a later chest menu close does not reopen this
        // panel.
        WorldEventManager.UnRegisterForEvent(WorldEventType.CHEST_MENU_CLOSED, OnChestClosed);
    }
    
    private void exchangeForChest(InventoryExchange exchange)
    {
        //HUGE note that we are using the id for the api call.
        bool purchased = PlayerState.Exchange(exchange.Id, exchange.Resource, exchange.Cost, RedeemableItem.Create(exchange.Items));

        if (purchased)
        {
            openChestAndClose();
        }
        else
        {
            ServiceManager.CRM.CheckTrigger("out_of_currency", showStore);
        }
    }

    /// <summary>
    /// Hides itself and opens the chest menu to start the open
    /// chest animation on screen.
    /// </summary>
    private void openChestAndClose()
    {
        // With cards disabled nothing opens and the store panel stays as it was.
        if (GameConfig.instance.Mode.CardsEnabled)
        {
            MenuManager.PushMenu("CardChestOpenMenu");
            SoundManager.PlaySFX("button_press");

            WorldEventManager.RegisterForEvent(WorldEventType.CHEST_MENU_CLOSED, OnChestClosed);
            if (MainPanel != null)
            {
                MainPanel.SetActive(false);
            }
            
            // With no chests left the store closes itself. Otherwise it stays hidden until
            // CHEST_MENU_CLOSED fires.
            if(PlayerState.GetChestCount() == 0)
            {
                CameraManager.Lock(false);
                MenuManager.PopMenu(gameObject);
            }
        }
    }

    public void AddCoinsButtonPressed() { showStore(); }

    private void showStore()
    {
        MenuManager.PushMenuState(new ActionStoreMenu("TimedChestStore", GameStateGroup.WORLD), false);
        // The 3D chests are hidden while the store is up. storeClosed shows them again.
        setChestsVisible(false);
        WorldEventManager.RegisterForEvent(WorldEventType.STORE_CLOSED, storeClosed);
    }

    private void storeClosed(object param = null)
    {
        // One-shot handler, removed on the first store close.
        WorldEventManager.UnRegisterForEvent(WorldEventType.STORE_CLOSED, storeClosed);
        setChestsVisible(true);
    }

    private void setChestsVisible(bool flag)
    {
        if (ChestLocator1 != null) ChestLocator1.gameObject.SetActive(flag);
        if (ChestLocator2 != null) ChestLocator2.gameObject.SetActive(flag);
        if (ChestLocator3 != null) ChestLocator3.gameObject.SetActive(flag);
    }

    /// <summary>
    /// Spawns the chest model for the supplied chest type and sets it
    /// to be a child of the locator object. It will also set it to 
    /// the layer that the camera is will render.
    /// </summary>
    /// <param name="type">The chest type to load like ChestLowTier, ChestMediumTier or ChestHighTier</param>
    /// <param name="locator">The transform to set the chest object as a child of</param>
    /// <param name="scale">The size of the chest object to help fit it on the screen</param>
    private void loadChest(ChestType type, Transform locator, float scale)
    {
        if (locator != null)
        {
            string chestPrefab = ChestConfig.GetPrefabForType(type);
            AssetLoader.Spawn<AssetLoader>(gameObject, chestPrefab, (chestObj) =>
            {
                // Unity's overloaded this != null check covers a spawn that finishes after this
                // menu was destroyed.
                if (chestObj != null && this != null)
                {
                    // Puts the chest on the layer the menu camera renders, facing the fixed
                    // display angle.
                    Util.SetLayerAll(chestObj, LayerMask.NameToLayer("World"));
                    chestObj.transform.SetParent(locator);
                    chestObj.transform.localPosition = Vector3.zero;
                    chestObj.transform.localRotation = Quaternion.Euler(new Vector3(8f, 160f, -2f));
                    chestObj.transform.localScale = Vector3.one * scale;
                }
            });
        }
    }

    /// <summary>
    /// Refreshes the timed chest cooldown timer
    /// </summary>
    /// <param name="param"></param>
    void onTick(object param = null)
    {
        if (LowChestLabel != null && LowChestButton != null)
        {
            System.TimeSpan timeLeft = ServiceManager.TimedChestManager.TimeLeft();
            // Zero or negative time left enables collection. Otherwise the button is disabled and
            // shows the countdown.
            if (timeLeft.TotalSeconds <= 0)
            {
                LowChestButton.interactable = true;
                LowChestLabel.text = Localizer.Key("collect");
            }
            else
            {                
                LowChestButton.interactable = false;
                LowChestLabel.text = Util.GetTimerString(timeLeft);
            }
        }
    }

    /// <summary>
    /// Runs when the player gets or loses coins and updates the label
    /// </summary>
    /// <param name="param">the amount of coins the player has</param>
    void onHardCurrencyChanged(object param = null)
    {
        if (BankLabel != null)
        {
            BankLabel.text = PlayerState.GetHardCurrency().ToString();
        }
    }

    private void OnDestroy()
    {
        LeanTween.cancel(gameObject);

        // Removes every handler this menu may have added, including one-shot handlers still
        // pending.
        WorldEventManager.UnRegisterForEvent(WorldEventType.HARD_CURRENCY_CHANGED, onHardCurrencyChanged);
        WorldEventManager.UnRegisterForEvent(WorldEventType.TICK, onTick);
        WorldEventManager.UnRegisterForEvent(WorldEventType.STORE_CLOSED, storeClosed);
        WorldEventManager.UnRegisterForEvent(WorldEventType.CHEST_MENU_CLOSED, OnChestClosed);
    }
}
