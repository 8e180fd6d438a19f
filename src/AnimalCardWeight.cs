/*
 * Serializable pair, read from JSON, giving a weight to a rank.
 */
using System;
using LitJson;

[Serializable]
public class AnimalCardWeight
{
#region Public Methods

	public AnimalCardWeight()
	{
	}
#endregion

#region Public Members
	[JsonInclude]
	public int Rank;
	[JsonInclude]
	public float Weight;
#endregion
}
