/*
 * Challenge manager: lists upcoming challenges and current matches, finds a match by challenge ID,
 * and fetches or confirms rewards through callbacks carrying a ChallengeError.
 */
using System.Collections.Generic; 
using System;

public interface IChallengeManager
{
    LANVANIAEvent OnChallengeChanges { get; }
    List<IChallenge> UpcomingChallenges { get; }
    List<IChallengeMatch> CurrentMatches { get; }
    IChallengeMatch GetMatch(string challengeId);

    void GetRewards(string challengeId, Action<ChallengeError, IDictionary<string, object>> callback);
    void ConfirmReward(string challengeId, Action<ChallengeError> callback);
}
