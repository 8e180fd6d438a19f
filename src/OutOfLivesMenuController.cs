using System;

/// <summary>
/// The popup shown when a level is picked with no lives left: refills lives for gold, or closes.
/// The action that opened it hands in what to run on a refill and on close.
/// </summary>
public class OutOfLivesMenuController : BaseMenuController
{
    private Action _success;
    private Action _close;
    private bool _ignoreEffect;

    public void SetCallbacks(Action success, Action close)
    {
        _success = success;
        _close = close;
    }

    /// <summary>
    /// When set, the refill plays no sound, e.g. when the caller plays its own effect.
    /// </summary>
    public void SetIgnoreEffect(bool ignoreEffect)
    {
        _ignoreEffect = ignoreEffect;
    }

    public void GetLivesPressed()
    {
        InventoryExchange exchange = GameConfig.instance.AddLivesExchange;
        if (PlayerState.Exchange(exchange.Id, exchange.Resource, exchange.Cost, RedeemableItem.Create(exchange.Items)))
        {
            if (!_ignoreEffect)
            {
                SoundManager.PlaySFX("add_life");
            }
            MenuManager.PopMenu(gameObject, GameConfig.instance.UI.FadeOutQuicklyAnimTime);
            _success.SafeInvoke();
        }
        else
        {
            MenuManager.ShowWarning(Localizer.Key("popup_insufficient_funds_title"), Localizer.Key("popup_insufficient_funds_desc"));
        }
    }

    public void ClosePressed()
    {
        SoundManager.PlaySFX("popup_close");
        MenuManager.PopMenu(gameObject, GameConfig.instance.UI.FadeOutQuicklyAnimTime);
        ServiceManager.Analytics.AppPopupClicked("OutOfLivesMenu", ClickType.close);
        _close.SafeInvoke();
    }
}
