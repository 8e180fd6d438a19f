using System;
using System.Collections.Generic;

/// <summary>
/// The sections typed by classes of the live events, the boosters and the platform services.
/// </summary>
public partial class GameConfig
{
	public EventConfig Events = new EventConfig();
	public List<BoosterDefinition> Boosters = new List<BoosterDefinition>();
	public AdjustConfig Adjust = new AdjustConfig();
	public GoogleAchievementsConfig GoogleAchievements = new GoogleAchievementsConfig();

	[Serializable]
	public class AdjustConfig
	{
		public AdjustPlatformConfig Google;
	}

	[Serializable]
	public class GoogleAchievementsConfig
	{
		public GoogleAchievement[] Achievements = new GoogleAchievement[0];
	}
}
