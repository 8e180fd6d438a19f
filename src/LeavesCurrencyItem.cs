/*
 * Represents a leaves reward that adds Amount to the leaves balance. It is labelled with the gem
 * icon and the "inbox_gem" keys.
 */
using UnityEngine;

public class LeavesCurrencyItem : RedeemableItem
{

    public LeavesCurrencyItem(int amount) : base(amount)
    {
    }

    public override string Type
    {
        get { return ResourceType.Leaves.ToString(); }
    }

    public override int Balance
    {
        get { return PlayerState.GetLeavesBalance(); }
    }

    public override bool Redeem(bool isPurchased)
    {
        PlayerState.AddLeaves(Amount);
        return true;
    }

    public override string GetLocalization()
    {
        // Uses the singular key when Amount is 1 or less and the plural key otherwise.
        return Localizer.PluralKey("inbox_gem", "inbox_gems", Amount > 1);
    }

    public override Sprite GetRewardSprite()
    {
        return GameResourceManager.instance.LoadSprite("gemIcon");
    }
}
