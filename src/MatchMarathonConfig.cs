/*
 * Ticket settings read by TicketManager: caps and recharge seconds, each with a separate value
 * that applies once the player reaches end of content.
 */
using System;
using LitJson;

[Serializable]
public class MatchMarathonConfig
{
    [JsonInclude] public bool Enabled;
    [JsonInclude] public bool TicketsEnabled;
    [JsonInclude] public int MaxTickets;
    [JsonInclude] public int MaxTicketsEOC;
    [JsonInclude] public int TicketTimerSeconds;
    [JsonInclude] public int TicketTimerSecondsEOC;
}
