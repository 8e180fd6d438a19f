using System;

/// <summary>
/// A step of an animal's win streak: reached after WinsToUnlock wins in a row. From then on each
/// level starts with Rewards; InstantRewards are given once, on the win that reaches it.
/// </summary>
[Serializable]
public class WinStreakTier
{
	public int WinsToUnlock;
	public CountablePregameItem[] Rewards = new CountablePregameItem[0];
	public SerializedRedeemableItem[] InstantRewards = new SerializedRedeemableItem[0];
}
