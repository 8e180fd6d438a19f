/*
 * Star chest settings that LitJson reads from and writes to JSON, with default values for the
 * numeric and flag fields.
 */
using System;
using LitJson;
using System.Collections.Generic;

[Serializable]
public class StarChestConfig
{
	[JsonInclude]
	public int StarsRequired = 20;

    [JsonInclude]
	public int MinimumLevelRequired = 1;

    [JsonInclude]
	public int CurrencyRewardAmountMin = 5;

    [JsonInclude]
	public int CurrencyRewardAmountMax = 20;

    [JsonInclude]
	public int NumLives = 5;

    [JsonInclude]
    public int NumberOfRewards = 2;

    [JsonInclude]
	public bool AutoOpenChest = false; // auto open chest when star requirement reached

    /// <summary>
    /// Neither reward collection has an initializer, so each stays null unless the JSON supplies
    /// it.
    /// </summary>
    [JsonInclude]
	public WeightedList PossibleRewards;

    [JsonInclude]
	public List<SerializedRedeemableItem> FirstRewards;
}
