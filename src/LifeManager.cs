/*
 * Refills lives over time on each world TICK and schedules a notification for when lives will be
 * full. The only timer state is a UTC-seconds timestamp in DeviceState. A value of 0 means no
 * refill is running; otherwise it marks the start of the current refill period. Init must be
 * called first to register the tick handler and the LifeRefill notification category. While a
 * HappyHourEvent is active, the tick only validates that event's clock.
 */
using System;

using UnityEngine;

public class LifeManager : INotificationCategoryHandler
{
	public const string LIFE_REFILL_NOTIFICATION_ID = "SS_LIFE_REFILL";

	public void Init()
	{
		WorldEventManager.RegisterForEvent( WorldEventType.TICK, handleLivesTimestamp );

		ServiceManager.NotificationService.RegisterNotificationCategory( NotificationCategory.LifeRefill, this );
	}

	void handleLivesTimestamp(object param = null)
	{
		HappyHourEvent happyHour = ServiceManager.SocialEventsManager.GetActiveEvent<HappyHourEvent>();

		if( happyHour == null )
		{
			if(DeviceState.GetLives() >= GameConfig.instance.DEFAULT_LIVES_COUNT)
			{
				// With full lives no timer runs, and the timestamp is held at 0.
				DeviceState.SetLivesTimestamp(0);
			}
			else
			{
				long timestamp = DeviceState.GetLivesTimestamp();

				if(timestamp == 0)
				{
					if(DeviceState.GetLives() < GameConfig.instance.DEFAULT_LIVES_COUNT)
					{
						// The first tick below full starts the refill period from now.
						DeviceState.SetLivesTimestamp( Util.GetUTCSeconds() );
					}
				}
				else
				{
					TimeSpan timeElapsedLives = timeElapsedSinceCollect();
						
					if(timeElapsedLives.TotalSeconds >= 0)
					{
						// The comparison is strict, so an elapsed time exactly equal to one
						// recharge period waits for a later tick.
						if(timeElapsedLives.TotalSeconds > GameConfig.instance.LIVES_RECHARGE_TIME_SECONDS)
						{
							int livesAwarded = (int)timeElapsedLives.TotalSeconds / GameConfig.instance.LIVES_RECHARGE_TIME_SECONDS;
							// For example, with a recharge time of 1800 and 4000 seconds elapsed,
							// 2 lives are awarded and 400 seconds are left over.
							int timeRemainder = (int)timeElapsedLives.TotalSeconds % GameConfig.instance.LIVES_RECHARGE_TIME_SECONDS;
								
							if(DeviceState.GetLives() + livesAwarded >= GameConfig.instance.DEFAULT_LIVES_COUNT)
							{
								// Reaching full stops the timer instead of carrying the leftover
								// time.
								DeviceState.SetLivesTimestamp(0);
							}
							else
							{
								// Backdating by the leftover keeps partial progress. In the
								// example above, the new period starts 400 seconds ago, so the
								// next life comes in 1400 seconds.
								long remainderTimestamp = Util.GetUTCSeconds() - timeRemainder;
								DeviceState.SetLivesTimestamp(remainderTimestamp);
							}
								
							DeviceState.AddLives(livesAwarded);
						}
					}
					else
					{
						// A negative elapsed time, meaning the clock is now before the timestamp,
						// clears the timer, and the next tick restarts it from now.
						DeviceState.SetLivesTimestamp(0);
					}
				}
			}
		}
		else
		{
			happyHour.ValidateClock();
		}
	}
	
	/// <summary>
	/// Returns a timespan measured from the time of collection to the time of 'now' (System timespan).
	/// </summary>
	TimeSpan timeElapsedSinceCollect()
	{
		long utcDeltaSeconds = 0;
		
		long collectTimestamp =  DeviceState.GetLivesTimestamp();
		
		if(collectTimestamp != 0)
		{
			utcDeltaSeconds = Util.GetUTCSeconds() - collectTimestamp;;
		}
		
		// Zero when no timer is running.
		return new TimeSpan(0,0,0, (int)utcDeltaSeconds);
	}
	
	/// <summary>
	/// Gets the time left until the next life.
	/// </summary>
	public TimeSpan TimeLeft()
	{
		long utcDeltaSeconds = 0;
		long collectTimestamp = DeviceState.GetLivesTimestamp();
		if(collectTimestamp != 0)
		{
			long nextLifeTime = collectTimestamp + GameConfig.instance.LIVES_RECHARGE_TIME_SECONDS;
			// This is negative once the next life is overdue, and zero when no timer is running.
			utcDeltaSeconds = nextLifeTime - Util.GetUTCSeconds();
		}
		
		return new TimeSpan(0,0,0, (int)utcDeltaSeconds);
	}
	
	/// <summary>
	/// Gets the lives till full.
	/// </summary>
	public int GetLivesTillFull()
	{
		// Clamped to the range 0 to DEFAULT_LIVES_COUNT, so extra lives beyond the default give 0.
		int livesPlayerNeedsToFill = Mathf.Clamp(GameConfig.instance.DEFAULT_LIVES_COUNT - DeviceState.GetLives(), 0, GameConfig.instance.DEFAULT_LIVES_COUNT);
		
		return livesPlayerNeedsToFill;
	}
	
	/// <summary>
	/// Gets the time till lives full.
	/// </summary>
	TimeSpan GetTimeTillLivesFull()
	{
		TimeSpan timeTillLivesFull = TimeSpan.Zero;
		
		int livesTillFull = GetLivesTillFull();

		if(livesTillFull > 0)
		{
			TimeSpan timeTillFirstLifeRefill = this.TimeLeft();
			// The first missing life comes at TimeLeft, and each further one takes a full period.
			// With 3 missing, 600 seconds left and a recharge time of 1800, the total is 600 +
			// 3600 = 4200 seconds.
			int secondsExtra = (livesTillFull - 1) * GameConfig.instance.LIVES_RECHARGE_TIME_SECONDS;
			timeTillLivesFull = timeTillFirstLifeRefill + new TimeSpan(0, 0, secondsExtra);
		}
		
		return timeTillLivesFull;
	}

	public System.Collections.Generic.List<NotificationDispatchInfo> SetupNotifications(DynamicDelayNotificationData data)
	{
		System.Collections.Generic.List<NotificationDispatchInfo> outNotifications = null;
		
		if(data != null)
		{
			if(DeviceState.GetLives() < GameConfig.instance.DEFAULT_LIVES_COUNT)
			{
				// Rounded up to whole seconds. No list is returned (null) when data is null or
				// lives are already full.
				int secondsUntilFull = Mathf.CeilToInt((float)GetTimeTillLivesFull().TotalSeconds);
				
				outNotifications = new System.Collections.Generic.List<NotificationDispatchInfo>()
				{
					new NotificationDispatchInfo(secondsUntilFull,
					                             Localizer.Key(data.TitleMessage, PlayerState.GetFavoriteCreatureLocalized()),
					                             Localizer.Key(data.BodyMessage, PlayerState.GetFavoriteCreatureLocalized()))
				};
			}
		}
		
		return outNotifications;
	}
}
