/*
 * Holds one card: a redeemable item and a rarity, both fixed at construction.
 */
using System;

public class Card
{
#region Public Methods

	public Card(RedeemableItem item, RarityType rarity)
	{
		Item = item;
		Rarity = rarity;
	}

	public override string ToString()
	{
		return string.Format("{0}({1})[{2}]", Item.Type, Rarity, Item.Amount);
	}
#endregion

#region Public Members
	public readonly RedeemableItem Item;
	public readonly RarityType Rarity;
	/// <summary>
	/// Unlike Item and Rarity, these two stay writable after construction.
	/// </summary>
	public RedeemableItem OriginalItem;
	public RarityType OriginalRarity;
#endregion
}
