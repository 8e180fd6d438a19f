/*
 * Reward item that grants Amount of the leaves soft currency when redeemed and shows a gem icon
 * and gem text.
 */
using UnityEngine;

public class SoftCurrencyItem : RedeemableItem
{
	public override string Type => ResourceType.Leaves.ToString();

	public override int Balance => PlayerState.GetLeavesBalance();

	public SoftCurrencyItem(int amount)
		: base(amount)
	{
	}

	public override bool Redeem(bool isPurchased)
	{
		PlayerState.AddLeaves(Amount);
		// Always reports success, whether or not the item was purchased.
		return true;
	}

	public override string GetLocalization()
	{
		// The plural key is used only when Amount is above 1.
		return Localizer.PluralKey("inbox_gem", "inbox_gems", Amount > 1);
	}

	public override Sprite GetRewardSprite()
	{
		return GameResourceManager.instance.LoadSprite("gemIcon");
	}
}
