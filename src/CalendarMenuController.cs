using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The daily reward calendar (menu CalendarMenu): a cell per day of GameConfig Events.Calendar, the days collected
/// checked and the next one marked today. Collect gives today's reward and shows it in the rewards menu, whose
/// closing closes the calendar too.
/// </summary>
public class CalendarMenuController : MonoBehaviour
{
	public CalendarRewardItem[] Days;

	void Start()
	{
		List<CalendarDayReward> days = GameConfig.instance.Events.Calendar;
		int next = CalendarDayReward.NextIndex;
		for (int i = 0; i < Days.Length; i++)
		{
			Days[i].gameObject.SetActive(i < days.Count);
			if (i < days.Count)
			{
				Days[i].Init(days[i], i < next, i == next);
			}
		}
	}

	public void CollectPressed()
	{
		SoundManager.PlaySFX("button_press");
		CalendarDayReward day = CalendarDayReward.Collect();
		GameObject rewards = day != null ? MenuManager.PushMenu("RewardsMenu") : null;
		if (rewards != null)
		{
			rewards.GetComponent<RewardsMenu>().Init(RedeemableItem.Create(day.Rewards), Localizer.Key(day.Name));
		}
		else
		{
			MenuManager.PopMenu(gameObject);
		}
	}
}
