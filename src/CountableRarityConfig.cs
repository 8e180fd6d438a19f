/*
 * JSON-serializable pairing of a rarity with an amount, read via LitJson.
 */
using System;
using LitJson;

[Serializable]
public class CountableRarityConfig
{
#region Public Methods

	public CountableRarityConfig()
	{
	}
#endregion

#region Public Members
	[JsonInclude]
	public RarityType Rarity;
	[JsonInclude]
	public int Amount;
#endregion
}
