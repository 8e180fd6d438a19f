using System;
using System.Collections.Generic;

/// <summary>
/// The live events of the game config, by kind, and the daily calendar's days.
/// </summary>
[Serializable]
public class EventConfig
{
	public EventList<HappyHourEvent> HappyHour = new EventList<HappyHourEvent>();
	public EventList<ProgressionEvent> Progression = new EventList<ProgressionEvent>();
	public EventList<ContentEvent> Content = new EventList<ContentEvent>();
	public EventList<CollectionEvent> Collection = new EventList<CollectionEvent>();
	public TeamCollectionConfig TeamCollection = new TeamCollectionConfig { Events = new List<TeamCollectionEvent>() };
	public List<CalendarDayReward> Calendar = new List<CalendarDayReward>();

	[Serializable]
	public class EventList<T> where T : SocialEvent
	{
		public List<T> Events = new List<T>();
	}
}
