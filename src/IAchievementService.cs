/*
 * Contract for an achievement service keyed by string achievement IDs. Callers query state, unlock
 * description, animal award, progress and raw data per ID, look up an ID from an unlock or a stat
 * key, collect an achievement, and get the completed count. A string-typed completion event and a
 * stats object are also exposed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public interface IAchievementService
{
    LANVANIAEvent<string> AchievementCompleteEvent { get; }
    AchievementStats Stats { get; }
    
    void Init();

    int NumberOfCompleteAchievements();

    void CollectAchievement(string achievementID);

    AchievementState GetAchievementState(string achievementID);

    string GetUnlockDescription(string achievementID);

    string GetAnimalAward(string achievementID);

    AchievementProgress[] GetProgress(string achievementID);

    string GetAchievementByUnlock(UnlockAwardType type, string unlockId);

    string GetAchievementByStatInRequirements(string statKey);

    IDictionary<string, object> GetAchievementData(string achievementID);

    IDictionary<string, object> GetAllAchievementData();
};
