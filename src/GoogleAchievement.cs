using System;

/// <summary>
/// Ties a game achievement (SafariId) to its games-service achievement (GoogleId). An incremental
/// one is reported in steps, the others once when collected.
/// </summary>
[Serializable]
public class GoogleAchievement
{
	public string SafariId;
	public string GoogleId;
	public bool IsIncremental;
}
