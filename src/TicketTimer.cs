/*
 * On each tick, shows the localised full text when tickets are at the cap, or otherwise the time
 * until the next ticket from TicketManager.
 */
using System;

public class TicketTimer : EventTimer
{
    protected override void onTick(object param = null)
    {
        if (TicketManager.IsMaxTickets())
        {
            if (TimerLabel != null)
            {
                TimerLabel.text = Localizer.Key("lives_full"); // "Full";
            }
        }
        else
        {
            TimeSpan timeLeft = TicketManager.TimeLeft();
            this.setTimerLabel(timeLeft);
        }
    }
}
