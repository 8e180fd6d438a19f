/*
 * Keeps a ticket count and a recharge timestamp in device storage and refills tickets over time.
 * Init seeds the count to the cap on first run and subscribes to end-of-content and tick events.
 * Each tick adds one ticket per full recharge period that has elapsed, up to the cap. Both the cap
 * and the period switch to their end-of-content values once the max completed level reaches the
 * max playable level. A timestamp of 0 means the timer is stopped.
 */
using System;

public class TicketManager
{
    public const string PLAYER_TICKETS = "tickets";
    public const string PLAYER_TICKETS_TS = "tickets_ts"; 
    
    public static int GetTickets()
    {
        int tickets = DeviceState.GetValue<int>(PLAYER_TICKETS);
        return tickets;
    }

    public static void SetTickets(int tickets)
    {
        DeviceState.SetValue(PLAYER_TICKETS, tickets);
        // Every change to the count raises TICKETS_UPDATED.
        WorldEventManager.TriggerEvent(WorldEventType.TICKETS_UPDATED, null);
    }

    // The last time a ticket was collected, or 0 if we want to reset
    public static long GetTicketsTS()
    {
        long ts = DeviceState.GetValue<long>(PLAYER_TICKETS_TS);
        return ts;
    }

    public static void SetTicketsTS(long ts)
    {
        DeviceState.SetValue(PLAYER_TICKETS_TS, ts);
    }

    private static bool isEOC() {
        // End of content means the max completed level is at least the max playable level.
        return GameManager.MaxPlayableLevel <= PlayerState.MaxLevelCompleted;
    }

    public void Init()
    {
        // Seeding happens only when no count is stored, so an existing count is kept.
        if(!DeviceState.HasValue<int>(PLAYER_TICKETS))
        {
            if (isEOC()) {
                SetTickets(GameConfig.instance.MatchMarathon.MaxTicketsEOC);
            } else {
                SetTickets(GameConfig.instance.MatchMarathon.MaxTickets);
            }
        }

        WorldEventManager.RegisterForEvent(WorldEventType.REACHED_END_OF_CONTENT, eocReached);
        WorldEventManager.RegisterForEvent(WorldEventType.TICK, onTick);
    }

    public static bool IsMaxTickets()
    {
        int tickets = GetTickets();
        // Each branch compares against the cap for the current content state, so at most one of
        // the two can be true.
        bool result = isEOC() && (tickets >= GameConfig.instance.MatchMarathon.MaxTicketsEOC);
        bool result2 = !isEOC() && (tickets >= GameConfig.instance.MatchMarathon.MaxTickets);

        return result || result2;
    }

    int getMaxTickets() {
        int max = GameConfig.instance.MatchMarathon.MaxTickets;
        if (isEOC()) {
            max = GameConfig.instance.MatchMarathon.MaxTicketsEOC;
        }

        return max;
    }

    private void eocReached(object param = null) {
        // Reaching end of content sets the count to the end-of-content cap, whatever the count was
        // before.
        SetTickets(GameConfig.instance.MatchMarathon.MaxTicketsEOC);
    }

    private void onTick(object param = null)
    {
        // Don't want to give ticket rewards if user already has max amount of tickets
        if(IsMaxTickets())
        {
            // At the cap the timer is stopped, so recharging starts from the moment a later tick
            // finds the count below the cap.
            SetTicketsTS(0);
            return;
        }

        long ticketsTimestamp = GetTicketsTS();

        // We haven't collected a ticket yet
        if(ticketsTimestamp == 0)
        {
            // Starting the timer so that user doesn't get stuck at "Recharging" state
            if (!IsMaxTickets())
            {
                SetTicketsTS(Util.GetUTCSeconds());
            }
        }
        else
        {
            TimeSpan timeElapsedSinceLastCollect = timeElapsedSinceCollect();
            
            // A negative elapsed time, which happens when the stored timestamp is in the future,
            // stops the timer.
            if (timeElapsedSinceLastCollect.TotalSeconds >= 0)
            {
                int MinutesToTicketRecharge = getRechargeTime();

                if (timeElapsedSinceLastCollect.TotalSeconds > MinutesToTicketRecharge)
                {
                    // Example: 650 seconds elapsed with a 300-second recharge gives 2 tickets and
                    // 50 leftover seconds.
                    int ticketsEarned = (int)timeElapsedSinceLastCollect.TotalSeconds / MinutesToTicketRecharge;
                    int leftoverSeconds = (int)timeElapsedSinceLastCollect.TotalSeconds % MinutesToTicketRecharge;
                    
                    // Reaching the cap stops the timer; the add below is limited to the cap.
                    if ((GetTickets() + ticketsEarned) >= getMaxTickets())
                    {
                        SetTicketsTS(0);
                        // Example: with 3 tickets, a cap of 5 and 4 tickets earned, only 2 are
                        // added and the timer stops.
                        ticketsEarned = getMaxTickets() - GetTickets();
                    }
                    else
                    {
                        // Continuing the earlier example, backdating by 50 seconds makes the next
                        // ticket due 250 seconds from now.
                        long backdatedTimeStamp = Util.GetUTCSeconds() - leftoverSeconds; // Add earned leftover time so no bonus time is lost
                        SetTicketsTS(backdatedTimeStamp);
                    }

                    // The count is read again here and increased by the earned amount, which the
                    // cap branch may have reduced.
                    SetTickets(GetTickets() + ticketsEarned);
                }
            }
            else {
                SetTicketsTS(0);
            }
        }
    }

    TimeSpan timeElapsedSinceCollect() {
        long secondsElapsed = 0;
        long lastRewardTimestamp = GetTicketsTS();
        if (lastRewardTimestamp != 0) {
            secondsElapsed = Util.GetUTCSeconds() - lastRewardTimestamp;
        }

        // With a stopped timer the elapsed time is zero; otherwise the seconds are cast to int for
        // the TimeSpan.
        return new TimeSpan(0, 0, 0, (int)secondsElapsed);
    }

    /// <summary>
    /// Returns the recharge period in seconds from the config, using the end-of-content value when
    /// it applies.
    /// </summary>
    static int getRechargeTime() {
        int time = GameConfig.instance.MatchMarathon.TicketTimerSeconds;
        if (isEOC()) {
            time = GameConfig.instance.MatchMarathon.TicketTimerSecondsEOC;
        }

        return time;
    }

    //Get the time left until the next ticket
    public static TimeSpan TimeLeft()
    {
        long secondsLeft = 0;

        long lastRewardTimestamp = GetTicketsTS();
        if (lastRewardTimestamp != 0)
        {
            // The next ticket is due one recharge period after the stored timestamp. For example,
            // stored 1000, period 300 and now 1200 leave 100 seconds; a stopped timer gives zero.
            long timerSeconds = lastRewardTimestamp + getRechargeTime();
            secondsLeft = timerSeconds - Util.GetUTCSeconds();
        }

        return new TimeSpan(0, 0, 0, (int)secondsLeft);
    }

}
