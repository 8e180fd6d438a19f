/*
 * Defines quest handling keyed by string identifier. It reads config, state, reward and progress
 * as dictionaries and changes a quest through reset, manual completion, activation or forced
 * completion. It runs separate checks for unlocking, completing, expiring and reverting
 * completion, and raises OnQuestStateChanged for state changes.
 */
using System.Collections.Generic;

namespace gs.quest
{
    public interface QuestManager
    {
        event System.EventHandler OnQuestStateChanged;

        IDictionary<string, object> GetQuestConfig(string identifier);
        IDictionary<string, object> GetQuestState(string identifier);
        /// <summary>
        /// Takes a numeric state rather than a quest identifier, unlike the other getters.
        /// </summary>
        IDictionary<string, object> GetQuestStates(int state);
        IDictionary<string, object> GetReward(string identifier);
        IDictionary<string, object> GetProgress(string identifier);

        bool IsCompleted(string identifier);
        void ResetQuest(string identifier);
        bool CompleteManualQuest(string identifier);
        bool ActivateQuest(string Id);
        bool ForceComplete(string id);
        void RunChecks();
        void RunUnlockRequirementsCheck();
        void RunCompletionRequirementsCheck();
        void RunExpireRequirementsCheck();
        void RunRevertCompletionCheck();

        /// <summary>
        /// Returns the time to expiration as a long for the quest with the given id.
        /// </summary>
        long GetTimeToExpiration(string id);
    }
}
