using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

/// <summary>
/// One step of a collection event: a goal and the rewards for reaching it.
/// </summary>
[Serializable]
public class CollectionTier
{
	public CollectionGoal Goal;

	[SerializeField]
	[JsonInclude]
	private List<SerializedRedeemableItem> _rewards = new List<SerializedRedeemableItem>();

	/// <summary>
	/// Position in the event's tier list, set when the event starts.
	/// </summary>
	[JsonIgnore]
	public int Index { get; set; }

	[JsonIgnore]
	public List<RedeemableItem> Rewards
	{
		get { return RedeemableItem.Create(_rewards); }
	}

	[JsonIgnore]
	public bool IsComplete
	{
		get { return Goal != null && Goal.Progress >= Goal.Amount; }
	}

	/// <summary>
	/// The chest shown for a tier: low for the first, medium for the second, high after.
	/// </summary>
	public static string GetChestForIndex(int index)
	{
		string result = "PfChestLow.prefab";
		if (index == 1)
		{
			result = "PfChestMedium.prefab";
		}
		else if (index > 1)
		{
			result = "PfChestHigh.prefab";
		}
		return result;
	}
}
