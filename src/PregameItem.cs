/*
 * Represents a pregame booster reward keyed by PregameItemType. Redeeming adds one entry per unit
 * of Amount to the pregame inventory. The sprite name depends on both the type and Amount.
 */
using UnityEngine;

public class PregameItem : RedeemableItem
{
	private PregameItemType _item;

	public PregameItem(PregameItemType type, int amount) : base(amount)
	{
		_item = type;
	}

	public override string Type
	{
		get { return _item.ToString(); }
	}

	public PregameItemType PregameType
	{
		get { return _item; }
	}

	public override Sprite GetRewardSprite()
	{
		Sprite sprite = null;

		string spriteName = PregameItemUtils.ToSpriteName(_item, Amount, false);
		// No sprite is loaded when the utility returns a null or empty name.
		if (!string.IsNullOrEmpty(spriteName))
		{
			sprite = GameResourceManager.instance.LoadSprite(spriteName);
		}
		return sprite;
	}

	public override bool Redeem(bool isPurchased)
	{
		// For example, Amount 3 adds the same type three times. An Amount of zero or below adds
		// nothing.
		for (int i = 0; i < Amount; i++)
		{
			GameManager.PregameInventory.Add(_item);
		}

		return true;
	}
}
