/*
 * Represents a hat unlock reward keyed by its hat id. Balance is 1 when PlayerState reports the
 * hat unlocked and 0 otherwise, and redeeming unlocks it whatever Amount is.
 */
using UnityEngine;

public class HatItem : RedeemableItem
{
	private string _hatId;

	public HatItem(string type, int amount) : base(amount)
	{
		_hatId = type;
	}

	public override string Type
	{
		get { return _hatId; }
	}

	public override int Balance
	{
		get
		{
			int count = 0;
			if (PlayerState.IsHatUnlocked(Type, null))
			{
				count = 1;
			}
			return count;
		}
	}

	public override bool Redeem(bool isPurchased)
	{
		PlayerState.UnlockHat(Type);
		return true;
	}
}
