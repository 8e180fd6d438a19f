/*
 * Groups cards by rarity and by the runtime type of their item, so equal buckets hash alike; a
 * card with no item falls under object.
 */
using System;

public struct CardBucket
{
#region Public Methods

	public CardBucket(Card card)
	{
		Rarity = card.Rarity;
		if (card.Item != null)
		{
			Type = card.Item.GetType();
		}
		else
		{
			Type = typeof(object);
		}
	}

	public override int GetHashCode()
	{
		// Combines both fields, so equal buckets always give equal hashes.
		return 17 * Rarity.GetHashCode() + Type.GetHashCode();
	}

	public override bool Equals(object obj)
	{
		var that = (CardBucket) obj;
		return (this.Rarity == that.Rarity) && (this.Type == that.Type);
	}
#endregion

#region Public Members
	public RarityType Rarity;
	public Type Type;
	public override string ToString()
	{
		return Type.ToString() + " - " + Rarity.ToString();
	}
#endregion
}
