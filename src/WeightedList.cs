/*
 * JSON-serialisable reward items paired with weights. Pick returns one item at random in
 * proportion to its weight.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LitJson;

[Serializable]
public class WeightedItem
{
	[JsonInclude]
	public SerializedRedeemableItem Item;
	[JsonInclude]
	public float Weight;

	public WeightedItem(){}

	public WeightedItem(SerializedRedeemableItem item, float weight)
	{
		Item = item;
		Weight = weight;
	}
}

[Serializable]
public class WeightedList
{
	[JsonInclude]
	public List<WeightedItem> Items;

    public WeightedList(){}

    public SerializedRedeemableItem Pick()
	{
		SerializedRedeemableItem result = null;
		if (Items != null && Items.Count > 0)
		{
			// The weights follow the order of Items, so the returned index maps back to the
			// matching entry. Pick returns null when Items is null or empty.
			float[] weights = Items.Select(e => e.Weight).ToArray();
			int index = Util.ChooseFromWeight(weights);
			result = Items[index].Item;
		}
		return result;
	}
}
