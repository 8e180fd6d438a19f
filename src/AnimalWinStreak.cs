using System;

/// <summary>
/// The win streak an animal offers while it is the favourite: its tiers, in rising order of wins.
/// </summary>
[Serializable]
public class AnimalWinStreak
{
	public bool Enabled;
	public WinStreakTier[] Tiers = new WinStreakTier[0];

	/// <summary>
	/// The pregame items of the highest tier the streak has reached; none below the first tier.
	/// </summary>
	public CountablePregameItem[] GetRewardsForStreak(int streak)
	{
		CountablePregameItem[] result = new CountablePregameItem[0];
		foreach (WinStreakTier tier in Tiers)
		{
			if (tier.WinsToUnlock <= streak)
			{
				result = tier.Rewards;
			}
		}
		return result;
	}

	/// <summary>
	/// The instant rewards of the tier reached by exactly this many wins; none otherwise.
	/// </summary>
	public SerializedRedeemableItem[] GetInstantRewardsForStreak(int streak)
	{
		WinStreakTier tier = Array.Find(Tiers, t => t.WinsToUnlock == streak);
		return tier != null ? tier.InstantRewards : new SerializedRedeemableItem[0];
	}

	/// <summary>
	/// The tier the streak is working toward: the first one it has not passed, or the last tier once
	/// it has passed them all.
	/// </summary>
	public WinStreakTier GetHighestTierInStreak(int streak)
	{
		WinStreakTier result = Array.Find(Tiers, t => t.WinsToUnlock >= streak);
		if (result == null && Tiers.Length > 0)
		{
			result = Tiers[Tiers.Length - 1];
		}
		return result;
	}
}
