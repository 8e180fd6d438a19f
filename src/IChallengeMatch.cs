/*
 * A challenge match extends IChallenge with started, finished and participated flags. Its progress
 * updates and leaderboard fetches run through callbacks carrying a ChallengeError, and ToObject
 * gives a dictionary form.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public interface IChallengeMatch : IChallenge
{
    bool Started { get; }
    bool Finished { get; }
    bool Participated { get; }
    void UpdateProgress(int amount, Action<ChallengeError, bool> callback);
    void GetMatchLeaderboard(Action<ChallengeError, List<ChallengeLeaderboardData>> callback);
    void GetClanLeaderboard(Action<ChallengeError, List<ChallengeLeaderboardData>> callback);
    IDictionary<string, object> ToObject();
}
