/*
 * Fills a store row from an exchange and carries out the trade when pressed. Init keeps the
 * exchange and writes its cost, plus the first item's sprite and amount, into whichever UI fields
 * are assigned. BuyPressed then uses that kept exchange and shows a warning whenever
 * PlayerState.Exchange returns false.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A store row that trades gold or leaves for items: shows the first item and the price, and runs
/// the exchange when bought.
/// </summary>
public class StoreExchangeItemController : MonoBehaviour
{
    public Image ItemIcon;
    public Text AmountLabel;
    public Text CostLabel;

    private InventoryExchange _exchange;

    public void Init(InventoryExchange exchange)
    {
        // Kept even when null, so a row set up with Init(null) makes BuyPressed do nothing.
        _exchange = exchange;
        if (exchange != null)
        {
            if (CostLabel != null)
            {
                CostLabel.text = exchange.Cost.ToString();
            }
            if (exchange.Items != null && exchange.Items.Length > 0)
            {
                // Only the first item is displayed, while the purchase passes the whole Items
                // array.
                RedeemableItem item = RedeemableItem.Create(exchange.Items[0]);
                if (ItemIcon != null)
                {
                    ItemIcon.sprite = item.GetRewardSprite();
                }
                if (AmountLabel != null)
                {
                    AmountLabel.text = item.Amount.ToString();
                }
            }
        }
    }

    public void BuyPressed()
    {
        if (_exchange != null)
        {
            SoundManager.PlaySFX("button_press");
            if (!PlayerState.Exchange(_exchange.Id, _exchange.Resource, _exchange.Cost, RedeemableItem.Create(_exchange.Items)))
            {
                MenuManager.ShowWarning(Localizer.Key("popup_insufficient_funds_title"), Localizer.Key("popup_insufficient_funds_desc"));
            }
        }
    }
}
