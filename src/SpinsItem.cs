/*
 * Represents a spins reward with a fixed zero balance. Redeeming changes no state and returns
 * true, and the name uses the "inbox_spin" keys chosen by Amount.
 */
using UnityEngine;

public class SpinsItem : RedeemableItem
{
	public SpinsItem(int amount) : base(amount)
	{
	}

	public override string Type
	{
		get { return "BasicSpins"; }
	}

	public override int Balance
	{
		get { return 0; }
	}

	public override bool Redeem(bool isPurchased)
	{
		return true;
	}

	public override string GetLocalization()
	{
		return Localizer.PluralKey("inbox_spin", "inbox_spins", Amount > 1);
	}
}
