using System;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// One chest of a progression event: Tier (1 low, 2 medium, 3 high) sits Levels levels past the
/// level the player had when the event began, and opens with Rewards once that level is beaten.
/// </summary>
[Serializable]
public class PETier
{
	public int Tier;
	public int Levels;
	public List<SerializedRedeemableItem> Rewards = new List<SerializedRedeemableItem>();

	/// <summary>
	/// The level to beat, set by the event from its start level.
	/// </summary>
	[JsonIgnore]
	public int CalculatedLevel { get; set; }

	[JsonIgnore]
	public bool Collected { get; set; }

	[JsonIgnore]
	public bool IsComplete
	{
		get { return PlayerState.MaxLevelCompleted >= CalculatedLevel; }
	}
}
