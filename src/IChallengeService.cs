/*
 * Service for team challenges. It exposes current and upcoming events as SocialEvent lists, an
 * update event, and Enable and Disable switches. Each per-challenge operation takes a challenge ID
 * and answers through a callback.
 */
using System;
using System.Collections.Generic;

public interface IChallengeService
{
    LANVANIAEvent OnChallengeUpdate { get; }

    List<SocialEvent> CurrentTeamEvents { get; }
    List<SocialEvent> UpcomingTeamEvents { get; }

    void Init();

    void Enable();
    void Disable();

    /// <summary>
    /// The callback receives PlacementReward?, so it must handle a null value.
    /// </summary>
    void GetRewards(string challengeId, Action<PlacementReward?> callback);
    void ConfirmReward(string challengeId, Action<bool> callback);
    void GetClanLeaderboard(string challengeId, Action<bool, List<ChallengeLeaderboardData>> callback);
    void GetClansWithMatchLeaderboard(string challengeId, Action<List<ClanLeaderboardData>> callback);
    void GetMatchLeaderboard(string challengeId, Action<bool, List<ChallengeLeaderboardData>> callback);
    void UpdateProgress(string challengeId, int amount, Action<bool, bool> callback);
}
