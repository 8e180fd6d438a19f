/*
 * Tracks achievements that are stored as quests in the quest manager reached through
 * ServiceManager.M3AClient, and maps quest state integers to AchievementState values for callers.
 * World-state, achievement-check, rank-up and clan events each rerun the quest checks and then
 * activate quests that have become Available. Completed quests are collected through
 * CollectAchievement, which raises AchievementCompleteEvent and then grants each reward. Init must
 * run once the quest manager exists: it hooks quest-state changes and fills the stats requirement
 * cache, which is rebuilt whenever the client config changes.
 */
using System;
using System.Collections.Generic;
using gs.quest;
using gs.data;
using System.Linq;

public class AchievementService : UnityEngine.MonoBehaviour, IAchievementService
{
	/// <summary>
	/// Reward grants are tagged with this prefix plus the achievement id; for an id "first_win" the
	/// reason becomes "Achievement_Award_first_win".
	/// </summary>
	public const string ACHIEVEMENT_AWARD_REASON_PREFIX = "Achievement_Award_";

	/// <summary>
	/// Quest-manager state integer that NumberOfCompleteAchievements counts; toAchievementState
	/// casts the same integers straight to AchievementState, so the two numbering schemes must
	/// agree.
	/// </summary>
	private const int QUEST_STATE_COMPLETED = 4;

	/// <summary>
	/// Raised with the achievement id just before its rewards are granted, and only for
	/// achievements found in the Completed state.
	/// </summary>
	private LANVANIAEvent<string> _achievementCompleteEvent = new LANVANIAEvent<string>();
	private AchievementStats _stats = new AchievementStats();

	public LANVANIAEvent<string> AchievementCompleteEvent { get { return _achievementCompleteEvent; } }

	/// <summary>
	/// Read on every use rather than cached, so each null check below sees whether the client
	/// currently has a quest manager.
	/// </summary>
	private QuestManager QuestManager { get { return ServiceManager.M3AClient.QuestManager; } }

	public AchievementStats Stats { get { return _stats; } }

	void Awake()
	{
		// These three event types share one handler, so any of them reruns the quest checks and
		// refreshes platform achievements.
		WorldEventManager.RegisterForEvent(WorldEventType.WORLD_STATE_CHANGED, onWorldStateChanged);
		WorldEventManager.RegisterForEvent(WorldEventType.ACHIEVEMENT_CHECK, onWorldStateChanged);
		WorldEventManager.RegisterForEvent(WorldEventType.ANIMAL_RANKED_UP, onWorldStateChanged);

		WorldEventManager.RegisterForEvent(WorldEventType.ANIMAL_FAVORITED, onAnimalFavorited);
		// Clan changes go through a separate handler because the player's clan flag has to be
		// updated before the checks run.
		ServiceManager.ClanService.MyClanUpdatedEvent.Register(onPlayerClanUpdated);
	}

    public void Init()
    {
        // When no quest manager exists yet, the quest-state handler is never attached, and Init
        // does not retry later.
        if (QuestManager != null)
        {
            this.QuestManager.OnQuestStateChanged += onQuestStateChanged;
            Log.Debug(this, "Quest manager loaded");
        }

        // Checks run before the cache is built, so quests that are already Available are activated
        // before anything reads the stats cache.
        updateExistingAchievements();
        _stats.CacheRequirements(createRequirementsCache());
        LANVANIA.GameServices.M3AClientInterface m3aClient = ServiceManager.M3AClient;
        m3aClient.ConfigChangedEvent.Register(onConfigChanged);
    }

    public int NumberOfCompleteAchievements()
    {
        int completeQuests = 0;
        if (this.QuestManager != null)
        {
            // The count is the size of the collection of quests in the completed state; with no
            // quest manager the result is 0.
            completeQuests = this.QuestManager.GetQuestStates(QUEST_STATE_COMPLETED).Count;

        }
        return completeQuests;
    }

    public void CollectAchievement(string achievementID)
    {
        // A null id is ignored silently; an empty id reaches GetAchievementState, comes back
        // Locked, and only logs the warning.
        if (this.QuestManager != null && achievementID != null)
        {
            AchievementState questState = GetAchievementState(achievementID);

            if (questState == AchievementState.Completed)
            {
                // Listeners are notified before awardPlayer runs, so they see the player's state
                // as it was before the rewards were granted.
                AchievementCompleteEvent.Invoke(achievementID);
                awardPlayer(achievementID);
            }
            else
            {
                Log.Warning(this, "Could not complete quest " + achievementID + ", it wasn't in the right achievement state.");
            }
        }
    }

    public AchievementState GetAchievementState(string achievementID)
    {
        // Locked is the fallback for an empty id, a missing quest manager, or a quest with no
        // state record.
        AchievementState state = AchievementState.Locked;

        if (!string.IsNullOrEmpty(achievementID) && this.QuestManager != null)
        {
            IDictionary<string, object> questState = QuestManager.GetQuestState(achievementID);

            if (questState != null)
            {
                // A state record without a "state" key reads as 0, which the direct cast turns
                // into whatever AchievementState has the value 0.
                int questInt = Data.Opt<int>(questState, "state", 0);
                state = toAchievementState(questInt);
            }
        }

        return state;
    }

    /// <summary>
    /// Description of what is involved to unlock this achievement
    /// </summary>
    public string GetUnlockDescription(string achievementID)
    {
        string conditions = string.Empty;

        if (!string.IsNullOrEmpty(achievementID))
        {
            AchievementData questData = new AchievementData(achievementID);
            AchievementRequirement[] requirements = questData.GetRequirements();

            // Labels are joined with no separator; the labels "Win 5" and "Rank 2" give "Win 5Rank
            // 2".
            foreach (AchievementRequirement requirement in requirements)
            {
                conditions += requirement.Label;
            }
        }

        return conditions;
    }

    public string GetAnimalAward(string achievementID)
    {
        string result = string.Empty;

        if (!string.IsNullOrEmpty(achievementID))
        {
            AchievementData questData = new AchievementData(achievementID);
            AchievementReward[] rewards = questData.GetRewards();

            // Only the first reward of type Animal counts; if there is none, the result stays an
            // empty string.
            foreach (AchievementReward reward in rewards)
            {
                if (reward.Type == UnlockAwardType.Animal)
                {
                    result = reward.ItemId;
                    break;
                }
            }
        }

        return result;
    }

    public AchievementProgress[] GetProgress(string achievementID)
    {
        AchievementProgress[] result;

        if (!string.IsNullOrEmpty(achievementID) && QuestManager != null)
        {
            AchievementData questData = new AchievementData(achievementID);
            AchievementRequirement[] requirements = questData.GetRequirements();

            IDictionary<string, object> progress = QuestManager.GetProgress(achievementID);
            // The result has one entry per requirement, in the same order as GetRequirements
            // returns them.
            result = new AchievementProgress[requirements.Length];

            int i = 0;
            foreach (AchievementRequirement requirement in requirements)
            {
                // Progress is read from a key built as the requirement id plus ".progress"; for
                // requirement "wins" that is "wins.progress".
                string progressItem = requirement.RequirementID + ".progress";
                // Requirements that have no progress entry report 0.
                var itemValue = 0;
                if (gs.data.Data.Has(progress, progressItem))
                {
                    object dataValue = Data.Opt<object>(progress, progressItem, null);
                    // Convert.ToInt32 accepts boxed numbers of other types and rounds floating
                    // values to the nearest integer, with ties going to the even integer, so 2.5
                    // becomes 2.
                    itemValue = Convert.ToInt32(dataValue);
                }

                result[i] = new AchievementProgress(requirement, itemValue);
                i++;
            }
        }
        else
        {
            // An empty id or a missing quest manager yields an empty array, never null.
            result = new AchievementProgress[0];
        }

        return result;
    }

    /// <summary>
    /// Search for an achievement that provides an unlock by its type and Unique ID.
    /// </summary>
    /// <param name="type">Type of unlock</param>
    /// <param name="unlockID">Unique ID of the unlock</param>
    public string GetAchievementByUnlock(UnlockAwardType type, string unlockId)
    {
        string achievementID = null;
        IDictionary<string, object> allAchievements = GetAllAchievementData();
        if (allAchievements != null)
        {
            foreach (KeyValuePair<string, object> questPair in allAchievements)
            {
                AchievementData questDataWrapper = new AchievementData(questPair.Key);
                AchievementReward[] rewards = questDataWrapper.GetRewards();
                foreach (AchievementReward reward in rewards)
                {
                    // The unlock id match ignores case; the reward type must match exactly.
                    if (reward.Type == type && reward.ItemId.Equals(unlockId, StringComparison.OrdinalIgnoreCase))
                    {
                        achievementID = questDataWrapper.AchievementID;
                        break;
                    }

                }
            }
        }
        return achievementID;
    }

    /// <summary>
    /// Search for an achievement whose requirements use the given stat.
    /// </summary>
    /// <param name="statKey">Key of the stat</param>
    public string GetAchievementByStatInRequirements(string statKey)
    {
        string achievementID = null;
        IDictionary<string, object> allAchievements = GetAllAchievementData();
        if (allAchievements != null)
        {
            // The first achievement in the dictionary's enumeration order whose requirements use
            // the stat wins; null means none matched or no config is loaded.
            foreach (KeyValuePair<string, object> questPair in allAchievements)
            {
                AchievementData questDataWrapper = new AchievementData(questPair.Key);
                if (doRequirementsUseValue(questDataWrapper, statKey))
                {
                    achievementID = questDataWrapper.AchievementID;
                    break;
                }
            }
        }
        return achievementID;
    }

    public IDictionary<string, object> GetAchievementData(string achievementID)
    {
        IDictionary<string, object> achievementData = null;

        if (this.QuestManager != null)
        {
            achievementData = this.QuestManager.GetQuestConfig(achievementID);
        }

        // A null result is logged but still returned, so callers must handle null.
        if (achievementData == null)
        {
            Log.Warning(this, "Achievement was not found: " + achievementID);
        }

        return achievementData;
    }

    public IDictionary<string, object> GetAllAchievementData()
    {
        IDictionary<string, object> allAchievementData = null;
        if (ServiceManager.M3AClient.QuestManager != null)
        {
            // Passing a null id asks for the whole quest config, and every caller here treats its
            // keys as achievement ids.
            allAchievementData = ServiceManager.M3AClient.QuestManager.GetQuestConfig(null);
        }
        return allAchievementData;
    }

    private string[] createRequirementsCache()
    {
        List<string> cache = new List<string>();

        IDictionary<string, object> achievements = GetAllAchievementData();
        if (achievements != null)
        {
            foreach (KeyValuePair<string, object> questPair in achievements)
            {
                AchievementData questData = new AchievementData(questPair.Key);
                AchievementRequirement[] requirements = questData.GetRequirements();
                foreach (AchievementRequirement requirement in requirements)
                {
                    // Requirements with an empty evaluation are skipped; duplicate evaluations
                    // across achievements are kept in the cache.
                    if (!string.IsNullOrEmpty(requirement.Evaluation))
                    {
                        cache.Add(requirement.Evaluation);
                    }
                }
            }
        }

        return cache.ToArray();
    }

    private void onWorldStateChanged(object param)
    {
        // The event parameter is ignored; every registered event triggers the same full recheck,
        // followed by a push to platform achievements.
        updateExistingAchievements();
        ServiceManager.PlatformAchievement.UpdateAchievements();
    }

    private void onPlayerClanUpdated()
    {
        // The clan flag is refreshed first so that the checks that follow evaluate against the new
        // clan membership.
        PlayerState.UpdateHasJoinedClan();
        updateExistingAchievements();
    }

    private void updateExistingAchievements()
    {
        if (this.QuestManager != null)
        {
            try
            {
                // A failing quest expression is reported to analytics and logged rather than
                // thrown, and activation below still runs on whatever state the checks left.
                this.QuestManager.RunChecks();
            }
            catch (Exception e)
            {
                ServiceManager.Analytics.AppError("quest_parse_exception", e.ToString());
                Log.Warning(this, "Quest expression could not be parsed: " + e.ToString());
            }

            ActivateAllAvailableQuests();
        }
    }
    
    /// <summary>
    /// Activate all achievements that have the available state
    /// </summary>
    private void ActivateAllAvailableQuests()
    {
        IDictionary<string, object> allAchievements = GetAllAchievementData();
        if(allAchievements != null)
        {
            var achievementKeys = allAchievements.Keys;
            foreach(string key in achievementKeys)
            {
                // Each quest's state is read fresh, so quests made Available by the preceding
                // RunChecks are activated in the same pass.
                AchievementState state = GetAchievementState(key);
                if(state == AchievementState.Available && this.QuestManager != null)
                {
                    this.QuestManager.ActivateQuest(key);
                }
            }
        }

    }

    private void onQuestStateChanged(object sender, EventArgs e)
    {
        // Events whose arguments are not QuestEventArgs are ignored.
        QuestEventArgs questArgs = e as QuestEventArgs;
        if (questArgs != null)
        {
            AchievementState state = GetAchievementState(questArgs.Id);
            Log.Debug(this,
                string.Format("Quest {0} changed to {1}", questArgs.Id, state));

            if (state == AchievementState.Completed)
            {
                // Temporarily auto-collect hat achievements
                TEMP_CompleteHatQuests(questArgs.Id);
            }
        }
    }

    // Temporarily auto-collect hat achievements
    // Eventually player will have to collect achievement manually
    private void TEMP_CompleteHatQuests(string questId)
    {
        AchievementData questData = new AchievementData(questId);
        AchievementReward[] rewards = questData.GetRewards();

        // CollectAchievement is called once for each Hat reward the quest carries; quests without
        // a Hat reward stay uncollected until CollectAchievement is called elsewhere.
        foreach (AchievementReward reward in rewards)
        { 
            if (reward.Type == UnlockAwardType.Hat)
            {
                this.CollectAchievement(questId);
            }
        }
    }

    private void awardPlayer(string achievementID)
    {
        if (this.QuestManager != null && achievementID != null)
        {
            IDictionary<string, object> rewards = QuestManager.GetReward(achievementID);
            if (rewards != null)
            {
                foreach (KeyValuePair<string, object> pair in rewards)
                {
                    // Each reward entry's key and value are wrapped together into an
                    // AchievementReward, and every entry is granted separately.
                    AchievementReward reward = new AchievementReward(pair.Key, Data.As(pair.Value));
                    award(achievementID, reward);
                }
            }
        }
    }

    private void award(string achievementID, AchievementReward reward)
    {
        RedeemableItem item = reward.Item;
        // A reward whose Item is null is logged with its type, and nothing is granted for it.
        if (item != null)
        {
            string reason = ACHIEVEMENT_AWARD_REASON_PREFIX + achievementID;
            PlayerState.AddGameBonus(item, reason, false);
        }
        else
        {
            Log.Warning(this, "Unknown unlock award type: " + reward.Type);
        }
    }

    private AchievementState toAchievementState(int gsStateInt)
    {
        // No range check: a state integer with no matching enum member still casts, and it
        // compares unequal to every named state.
        return (AchievementState)gsStateInt;
    }

    private bool doRequirementsUseValue(AchievementData achievement, string value)
    {
        bool foundMatch = false;
        AchievementRequirement[] requirements = achievement.GetRequirements();

        // Null requirements count as no match.
        if (requirements != null) {
            foreach (AchievementRequirement requirement in requirements)
            {
                var evalKey = requirement.Evaluation;
                // Requirements with a null evaluation are skipped; the comparison passed to
                // Util.Contains ignores case.
                if (evalKey != null && Util.Contains(evalKey, value, StringComparison.OrdinalIgnoreCase))
                {
                    foundMatch = true;
                    break;
                }
            }
        }

        return foundMatch;
    }

	private void onConfigChanged()
	{
		// The requirement cache is rebuilt from the current config so the stats follow any config
		// change.
		_stats.CacheRequirements(createRequirementsCache());
	}

	private void onAnimalFavorited(object param)
	{
		_stats.CacheFavoriteAnimal();
	}
}
