/*
 * Read-only challenge description: long start and end times, IDs, a participation threshold, and
 * clan and personal rewards keyed by rank.
 */
using System.Collections;
using System.Collections.Generic;

public interface IChallenge
{
    long StartDate { get; }
    long EndDate { get; }
    string ChallengeId { get; }
    string ConfigId { get; }
    int ParticipationThreshold { get; }
    IDictionary<int, List<object>> ClanRankRewards { get; }
    IDictionary<int, List<object>> PersonalRankRewards { get; }
}
