/*
 * Represents a reward that fills the animal meter on redeem and has no name or icon.
 */
using UnityEngine;

public class AnimalMeterFullItem : RedeemableItem
{

    public AnimalMeterFullItem(int amount) : base(amount)
    {
        amount = 1;//Only allow one!
    }

    public override string Type
    {
        get { return "AnimalMeterFullItem"; }
    }


    public override bool Redeem(bool isPurchased)
    {
        // Sets the meter to full rather than adding, so redeeming twice has the same effect as
        // once.
        DeviceState.SetAnimalMeterPercent(100.0f);
        return true;
    }

    public override string GetLocalization()
    {
        return string.Empty;
    }
    public override Sprite GetRewardSprite()
    {
        return null;
    }
}
