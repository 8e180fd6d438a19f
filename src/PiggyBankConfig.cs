/*
 * Piggy bank settings that LitJson reads from and writes to JSON; fields with initializers keep
 * those values when the JSON leaves them out.
 */
using System;
using LitJson;

[Serializable]
public class PiggyBankConfig
{
	/// <summary>
	/// Active, MinLevelCompleted and StartingCoins have no initializer, so they stay false or zero
	/// when absent from the JSON.
	/// </summary>
	[JsonInclude]
	public bool Active;

    [JsonInclude]
	public int MinLevelCompleted;

    [JsonInclude]
	public int StartingCoins;

    [JsonInclude]
	public int MinCoinPurchase = 30;

    [JsonInclude]
	public int MaxCoins = 100;

    [JsonInclude]
	public int GoldThresholdAmount = 80;

    [JsonInclude]
	public int SilverThresholdAmount = 50;

    [JsonInclude]
	public int Normal1Star = 2;

    [JsonInclude]
	public int Normal2Star = 3;

    [JsonInclude]
	public int Normal3Star = 4;

    [JsonInclude]
	public int Hard1Star = 3;

    [JsonInclude]
	public int Hard2Star = 4;

    [JsonInclude]
	public int Hard3Star = 5;

    /// <summary>
    /// 604800 seconds is seven days.
    /// </summary>
    [JsonInclude]
	public long TimerDurationSeconds = 604800;
}
