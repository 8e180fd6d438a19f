/*
 * On each tick, writes the active collection event's remaining time into the timer label. With no
 * active event, the label is left unchanged.
 */
using System;

public class CollectionEventTimer : EventTimer
{
    protected override void onTick(object param = null)
    {
        CollectionEvent collEvent = ServiceManager.SocialEventsManager.GetActiveEvent<CollectionEvent>();
        if(collEvent != null)
        {
            TimeSpan timeLeft = collEvent.TimeLeft();
            this.setTimerLabel(timeLeft);
        }
    }
}
