using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// Controller for the Lifemenu. Contains references to the UI elements, handles
/// refilling lives and sending or asking friends for lives.
/// </summary>
public class LifeMenuController : BaseMenuController {
    /// <summary>
    /// Label containing the amount of gold required to refill the lives meter.
    /// </summary>
    [Header("Portrait Version")]
    public Text PortraitGoldCostLabel;
    /// <summary>
    /// Panel shown when the user is signed in.
    /// </summary>
    public GameObject PortraitSignedInPanel;
    /// <summary>
    /// Panel shown when the user is signed out.
    /// </summary>
    public GameObject PortraitSignedOutPanel;
    /// <summary>
    /// The panel containing the ability to refill lives by spending gold. Disabled until lives equals 0.
    /// </summary>
    public GameObject PortraitRefillPanel;

    /// <summary>
    /// The button to post to weibo, used when user is signed out.
    /// </summary>
    public GameObject WeiboButton;

    /// <summary>
    /// The button to trigger facebook login, used when user is signed out.
    /// </summary>
    public GameObject FacebookSignedOutButton;

    /// <summary>
    /// The description of the benefits of joining the social network.
    /// </summary>
    public Text DescriptionText;

    //  ==========================================================================
    //  Landscape Version
    //  ==========================================================================
    /// <summary>
    /// Label containing the amount of gold required to refill the lives meter.
    /// </summary>
    [Header("Landscape Version")]
    public Text LandscapeGoldCostLabel;
    /// <summary>
    /// Panel shown when the user is signed in.
    /// </summary>
    public GameObject LandscapeSignedInPanel;
    /// <summary>
    /// Panel shown when the user is signed out.
    /// </summary>
    public GameObject LandscapeSignedOutPanel;

    void OnEnable()
    {
        SoundManager.PlaySFX("popup_open");
        InventoryExchange exchange = GameConfig.instance.AddLivesExchange;
        if (PortraitGoldCostLabel != null)
        {
            PortraitGoldCostLabel.text = exchange.Cost.ToString();
        }
        if (LandscapeGoldCostLabel != null)
        {
            LandscapeGoldCostLabel.text = exchange.Cost.ToString();
        }
        if (PortraitRefillPanel != null)
        {
            // Gold refill is offered only when the player has no lives left.
            PortraitRefillPanel.SetActive(DeviceState.GetLives() <= 0);
        }

        RefreshLayout();

        // Keeps the signed-in and signed-out panels in step if login state changes while the popup
        // is open.
        ServiceManager.SocialService.SocialConnectionUpdatedEvent.Register(OnSocialConnectionUpdated);
    }

    private void RefreshLayout()
    {
        // The signed-in panels also show without a social connection, when jamming is allowed and
        // friends are known.
        bool isSignedIn = ServiceManager.SocialService.IsSocialConnected ||
            (GameManager.CanJam && ServiceManager.SocialService.HasFriends);

        if (PortraitSignedInPanel != null && PortraitSignedOutPanel != null)
        {
            PortraitSignedInPanel.SetActive(isSignedIn);
            PortraitSignedOutPanel.SetActive(!isSignedIn);
        }
        if (LandscapeSignedInPanel != null && LandscapeSignedOutPanel != null)
        {
            LandscapeSignedInPanel.SetActive(isSignedIn);
            LandscapeSignedOutPanel.SetActive(!isSignedIn);
        }

        // Weibo swaps the description text and the signed-out button. Only one of the Weibo and
        // Facebook buttons is ever active.
        var isWeibo = SocialNetworkConfig.Network == SocialNetwork.Weibo;

        if (DescriptionText != null)
        {
            if (isWeibo)
            {
                DescriptionText.text = Localizer.Key("life_desc_weibo");
            }
            else
            {
                DescriptionText.text = Localizer.Key("lives_desc");
            }
        }

        if (WeiboButton != null)
        {
            WeiboButton.SetActive(isWeibo);
        }
        if (FacebookSignedOutButton != null)
        {
            FacebookSignedOutButton.SetActive(!isWeibo);
        }
    }

    /// <summary>
    /// Called when the portrait or landscape "Send Lives" button is pressed.
    /// </summary>
    public void SendLivesPressed()
    {
        // This popup closes before the social popup is pushed, so the two never sit on top of each
        // other.
        MenuManager.PopMenu(this.gameObject, GameConfig.instance.UI.FadeOutQuicklyAnimTime);
        MenuManager.PushMenuState(new ActionSocialMenu("SendLivesPopup", GameStateGroup.WORLD));
    }

    /// <summary>
    /// Called when the portrait or landscape "Ask Friends" button is pressed.
    /// </summary>
    public void AskFriendsPressed()
    {
        MenuManager.PopMenu(this.gameObject, GameConfig.instance.UI.FadeOutQuicklyAnimTime);
        MenuManager.PushMenuState(new ActionSocialMenu("AskForLivesPopup", GameStateGroup.WORLD));
    }

    /// <summary>
    /// Called when the portrait "Get Lives" button is pressed. Attempts to buy 
    /// a single life via gold.
    /// </summary>
    public void GetLivesPressed()
    {
        int lives = DeviceState.GetLives();
        // A purchase is attempted only at exactly zero lives. Any other count shows the max-lives
        // warning instead.
        if (lives == 0)
        {
            InventoryExchange exchange = GameConfig.instance.AddLivesExchange;
            // Exchange returns false when the player can't pay. That case shows the
            // insufficient-funds warning.
            bool success = PlayerState.Exchange(exchange.Id, exchange.Resource, exchange.Cost, RedeemableItem.Create(exchange.Items));
            if (!success)
            {
                MenuManager.ShowWarning(Localizer.Key("popup_insufficient_funds_title"), Localizer.Key("popup_insufficient_funds_desc"));
            }
        }
        else
        {
            MenuManager.ShowWarning(Localizer.Key("popup_max_lives_title"), Localizer.Key("popup_max_lives_desc"));
        }
    }

    /// <summary>
    /// Called when the portrait or landscape "Close" button is pressed.
    /// </summary>
    public void ClosePressed()
    {
        SoundManager.PlaySFX("popup_close");
        MenuManager.PopMenu(this.gameObject, GameConfig.instance.UI.FadeOutQuicklyAnimTime);

        // Analytics is reported after the pop starts, only for the close button.
        ServiceManager.Analytics.AppPopupClicked("LivesMenu", ClickType.close);
    }

    private void OnSocialConnectionUpdated()
    {
        RefreshLayout();
    }

    public void OnLoginPressed()
    {
        socialLogin(SocialReferenceType.LifeMenu);
    }

    protected override void OnDestroy()
    {
        ServiceManager.SocialService.SocialConnectionUpdatedEvent.UnRegister(OnSocialConnectionUpdated);
    }
}
