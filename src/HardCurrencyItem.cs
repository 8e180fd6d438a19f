/*
 * Represents a hard currency reward. It adds Amount to the player's balance, passing on whether it
 * was purchased, and shows the coin stack icon.
 */
using UnityEngine;

public class HardCurrencyItem : RedeemableItem
{

    public HardCurrencyItem(int amount) : base(amount)
    {
    }

    public override string Type
    {
        get { return ResourceType.HardCurrency.ToString(); }
    }

    public override int Balance
    {
        get { return PlayerState.GetHardCurrency(); }
    }

    public override bool Redeem(bool isPurchased)
    {
        PlayerState.AddHardCurrency(Amount, isPurchased);
        return true;
    }

    public override string GetLocalization()
    {
        // The plural key is used only when Amount exceeds 1. Amounts of 1, 0 or below use
        // "inbox_coin".
        return Localizer.PluralKey("inbox_coin", "inbox_coins", Amount > 1);
    }

    public override Sprite GetRewardSprite()
    {
        return GameResourceManager.instance.LoadSprite("shop_coinstack");
    }
}
