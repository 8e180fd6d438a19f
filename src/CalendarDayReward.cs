using System;
using System.Collections.Generic;

/// <summary>
/// One day of the daily reward calendar (GameConfig Events.Calendar). A day's reward can be
/// collected once per UTC day; each collection moves on to the next day of the calendar, and
/// after the last day it starts over.
/// </summary>
[Serializable]
public class CalendarDayReward
{
	public const string LAST_DAY_KEY = "calendar_last_day";
	private const string NEXT_INDEX_KEY = "calendar_next_index";

	// Localization key of the day's title.
	public string Name;
	public List<SerializedRedeemableItem> Rewards = new List<SerializedRedeemableItem>();

	private static List<CalendarDayReward> days
	{
		get { return GameConfig.instance.Events.Calendar; }
	}

	private static long today
	{
		get { return Util.GetUTCSeconds() / 86400L; }
	}

	public static bool CanCollect()
	{
		return days.Count > 0 && (!PlayerState.HasValue(LAST_DAY_KEY) || PlayerState.GetLong(LAST_DAY_KEY) < today);
	}

	/// <summary>
	/// The day whose reward is collected next.
	/// </summary>
	public static int NextIndex
	{
		get { return days.Count > 0 ? PlayerState.GetInt(NEXT_INDEX_KEY) % days.Count : 0; }
	}

	/// <summary>
	/// Gives today's reward and returns its day; null when today's is already collected.
	/// </summary>
	public static CalendarDayReward Collect()
	{
		CalendarDayReward day = null;
		if (CanCollect())
		{
			day = days[NextIndex];
			PlayerState.AddGameBonus(RedeemableItem.Create(day.Rewards), "Calendar");
			PlayerState.SetValue(NEXT_INDEX_KEY, NextIndex + 1);
			PlayerState.SetValue(LAST_DAY_KEY, today);
			Log.Info(typeof(CalendarDayReward), "Collected calendar day " + day.Name);
		}
		return day;
	}
}
