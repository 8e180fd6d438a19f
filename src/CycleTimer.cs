/*
 * OnTick returns true once UtcNow reaches NextCycle, then schedules the next cycle one duration,
 * in DateTime ticks, from that moment, so late checks shift the schedule.
 */
using System;

public class CycleTimer
{
	public long NextCycle { get; private set; }
	public int Count { get; set; }
	private long _duration;
	public int Index { get; private set; }
	
	public CycleTimer(long duration, int count)
	{
		Index = 0;
		_duration = duration;
		Count = count;
		NextCycle = DateTime.UtcNow.Ticks + _duration;
	}
	
	public bool OnTick()
	{
		bool updated = false;
		if(NextCycle <= DateTime.UtcNow.Ticks)
		{
			updated = true;
			NextCycle = DateTime.UtcNow.Ticks + _duration;
		}
		
		return updated;
	}
}
