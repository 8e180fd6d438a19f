/*
 * Models a team challenge as a collection event. A config template that carries a goal name is
 * cloned per challenge and filled with that challenge's dates and rank rewards. During play,
 * Collect counts the goal items found in a level, and CompleteLevel submits that count to the
 * challenge service on a win, then zeroes it. Whether the event is active or complete, and whether
 * it can show its reward dialog, follows the attached match; the intro dialog also needs clan
 * membership and enough completed levels. Rewards are read from rank-keyed lists in which rank 0
 * is the default.
 */
using System;
using System.Collections.Generic;
using gs;
using gs.data;
using LitJson;
using UnityEngine;
[Serializable]
public class TeamCollectionConfig
{
    [JsonInclude]
    public List<TeamCollectionEvent> Events;
}
[Serializable]
public class TeamCollectionEvent : BaseCollectionEvent
{
    public TeamCollectionEvent()
    {
    }

    [JsonIgnore]
    public string GoalName
    {
        get
        {
            return _goal;
        }
    }

    [JsonIgnore]
    public string ConfigId
    {
        get
        {
            return _configId;
        }
    }

    [JsonIgnore]
    public override string Name
    {
        get
        {
            return "Team Collection Event";
        }
    }

    /// <summary>
    /// MemberwiseClone makes a shallow copy: the template keeps its own state, and each challenge
    /// gets a separate event that still carries the template's _goal and _configId.
    /// </summary>
    public TeamCollectionEvent InitWithMatch(IChallengeMatch match)
    {
        TeamCollectionEvent teamCollectionEvent = (TeamCollectionEvent)MemberwiseClone();
        teamCollectionEvent.UpdateChallenge(match);
        return teamCollectionEvent;
    }

    public TeamCollectionEvent Init(IChallenge challenge)
    {
        TeamCollectionEvent teamCollectionEvent = (TeamCollectionEvent)MemberwiseClone();
        teamCollectionEvent.UpdateChallenge(challenge);
        return teamCollectionEvent;
    }

    /// <summary>
    /// Dates are divided by 1000 into the second-based start and end times, so 90,000 becomes 90.
    /// Keeping the match makes IsActive and IsComplete follow its Finished and Participated flags.
    /// </summary>
    public void UpdateChallenge(IChallengeMatch challengeMatch)
    {
        EventId = challengeMatch.ChallengeId;
        _match = challengeMatch;
        _challenge = challengeMatch;
        _startTime = challengeMatch.StartDate / 1000L;
        _endTime = challengeMatch.EndDate / 1000L;
        _clanPlacements = ConvertToPlacementList(challengeMatch.ClanRankRewards);
        _personalPlacements = ConvertToPlacementList(challengeMatch.PersonalRankRewards);
    }

    /// <summary>
    /// Clears _match, so IsComplete stays false and IsActive rests on the base check alone.
    /// </summary>
    public void UpdateChallenge(IChallenge challenge)
    {
        EventId = challenge.ChallengeId;
        _match = null;
        _challenge = challenge;
        _startTime = challenge.StartDate / 1000L;
        _endTime = challenge.EndDate / 1000L;
        _clanPlacements = ConvertToPlacementList(challenge.ClanRankRewards);
        _personalPlacements = ConvertToPlacementList(challenge.PersonalRankRewards);
    }

    /// <summary>
    /// Uses the sprite of the first rank-1 clan reward that has one; null when none does.
    /// </summary>
    public override Sprite GetIcon()
    {
        Sprite result = null;
        List<RedeemableItem> clanRewards = GetClanRewards(1);
        if (clanRewards != null)
        {
            for (int i = 0; i < clanRewards.Count; i++)
            {
                Sprite rewardSprite = clanRewards[i].GetRewardSprite();
                if (rewardSprite != null)
                {
                    result = rewardSprite;
                    break;
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Each rank key becomes a PlacementReward with one item per entry. An entry with no id or no
    /// amount still adds an item, built with a null id or a zero amount.
    /// </summary>
    private Dictionary<int, PlacementReward> ConvertToPlacementList(IDictionary<int, List<object>> gsRewards)
    {
        Dictionary<int, PlacementReward> dictionary = new Dictionary<int, PlacementReward>();
        if (gsRewards != null)
        {
            foreach (int current in gsRewards.Keys)
            {
                PlacementReward value;
                value = default(PlacementReward);
                value.Rewards = new List<RedeemableItem>();
                value.PlayerRank = current;
                for (int i = 0; i < gsRewards[current].Count; i++)
                {
                    string text = null;
                    int num = 0;
                    IDictionary<string, object> dictionary2 = (IDictionary<string, object>)gsRewards[current][i];
                    if (dictionary2.ContainsKey("id"))
                    {
                        text = Data.Get<string>(dictionary2, "id");
                    }

                    if (dictionary2.ContainsKey("amount"))
                    {
                        num = Data.Get<int>(dictionary2, "amount");
                    }

                    value.Rewards.Add(RedeemableItem.Create(text, num));
                }

                dictionary.Add(current, value);
            }
        }

        return dictionary;
    }

    public Dictionary<int, PlacementReward> GetClanPlacements()
    {
        return _clanPlacements;
    }

    public Dictionary<int, PlacementReward> GetPersonalPlacements()
    {
        return _personalPlacements;
    }

    /// <summary>
    /// Raises TEAM_COLLECTION_EVENT_CHANGED with the new flag after the base update, both when
    /// activating and when deactivating.
    /// </summary>
    public override void SetActive(bool flag)
    {
        base.SetActive(flag);
        WorldEventManager.TriggerEvent(WorldEventType.TEAM_COLLECTION_EVENT_CHANGED, flag);
        Log.Debug(typeof(TeamCollectionEvent), "Team Collection event activated!");
    }

    public override bool CanShowIntroDialog()
    {
        bool result = base.CanShowIntroDialog() && GameManager.CanJoinClan;
        return result;
    }

    /// <summary>
    /// The intro menu is chained only when a goal and clan placements exist, MaxLevelCompleted is
    /// at least LevelToJoinClans, and the player has a clan; otherwise only an error is logged.
    /// </summary>
    public override void ShowIntroDialog()
    {
        base.ShowIntroDialog();
        if (_goal != null && _clanPlacements != null)
        {
            if (PlayerState.MaxLevelCompleted < GameConfig.instance.LevelToJoinClans)
            {
                Log.Error(this, string.Format("a team challenge is active but the user entered without a high enough level: {0} vs. {1}", PlayerState.MaxLevelCompleted, GameConfig.instance.LevelToJoinClans));
            }
            else
            {
                if (ServiceManager.ClanService.MyClan == null)
                {
                    Log.Error(this, string.Format("a team challenge is active but the user entered without a clan", new object[0]));
                }
                else
                {
                    MenuManager.ChainMenuState(new ActionTeamCollectionEventIntroMenu(this, _goal, _clanPlacements));
                }
            }
        }
    }

    public override void Init()
    {
    }

    /// <summary>
    /// Returns StartDate as the challenge gives it, not divided by 1000 like _startTime.
    /// </summary>
    public override long GetPersistedStartTimestamp()
    {
        return _challenge.StartDate;
    }

    /// <summary>
    /// Nothing is persisted; progress lives only in the in-memory counters until CompleteLevel
    /// submits it.
    /// </summary>
    public override void SavePersistedData()
    {
    }

    public override void LoadPersistedData()
    {
    }

    public List<RedeemableItem> GetClanRewards(int rank)
    {
        return loadRewards(_challenge.ClanRankRewards, rank);
    }

    public List<RedeemableItem> GetPlayerRewards(int rank)
    {
        return loadRewards(_challenge.PersonalRankRewards, rank);
    }

    /// <summary>
    /// Key 0 holds the default list, and ranks up to 3 may override it. With keys {0, 2}, rank 2
    /// gets the list at 2, rank 1 falls back to key 0, and rank 5 always gets key 0. With neither
    /// key present the result is empty.
    /// </summary>
    private List<RedeemableItem> loadRewards(IDictionary<int, List<object>> data, int rank)
    {
        List<object> list = new List<object>();
        if (data != null)
        {
            if (data.ContainsKey(0))
            {
                list = data[0];
            }
        }

        if (rank <= 3 && data != null)
        {
            if (data.ContainsKey(rank))
            {
                list = data[rank];
            }
        }

        return loadRewards(list);
    }

    /// <summary>
    /// Entries without an id are skipped; a missing amount becomes 0.
    /// </summary>
    private List<RedeemableItem> loadRewards(List<object> rewards)
    {
        List<RedeemableItem> list = new List<RedeemableItem>();
        if (rewards != null)
        {
            for (int i = 0; i < rewards.Count; i++)
            {
                int amount = Data.Opt<int>(rewards[i], "amount", 0);
                string id = Data.Opt<string>(rewards[i], "id", null);
                if (id != null)
                {
                    RedeemableItem item = RedeemableItem.Create(id, amount);
                    list.Add(item);
                }
            }
        }

        return list;
    }

    /// <summary>
    /// Counts only blocks whose derived goal name equals _goal; the per-level count and the
    /// feedback count each go up by one.
    /// </summary>
    public override void Collect(string blockName)
    {
        if (canCollect())
        {
            string text = SocialEvent.GoalNameFromBlockName(blockName);
            if (_goal == text)
            {
                _levelProgress++;
                _collectedForFeedbackCount++;
                Log.Debug(typeof(TeamCollectionEvent), string.Format("Collected {0} {1} for this level", _levelProgress, _goal));
            }
        }
    }

    /// <summary>
    /// Sends the pending feedback count if there is one, then always zeroes it.
    /// </summary>
    public override void ResetCollectedForFeedback()
    {
        if (_collectedForFeedbackCount > 0)
        {
            SendFeedbackEvent(GoalName, _collectedForFeedbackCount);
        }

        _collectedForFeedbackCount = 0;
    }

    /// <summary>
    /// Progress is submitted only on a win with a goal and at least one collected item, and the
    /// completion callback ignores its results. Both counters are zeroed either way, so a lost
    /// level discards what was collected.
    /// </summary>
    public override void CompleteLevel(bool win, int levelNum)
    {
        if (win && canCollect() && _levelProgress > 0 && _goal != null)
        {
            Log.Debug(typeof(TeamCollectionEvent), string.Format("Submitting {0} {1} to team collection event", _levelProgress, _goal));
            ServiceManager.ChallengeService.UpdateProgress(_match.ChallengeId, _levelProgress, delegate(bool s, bool p)
            {
            });
        }

        _levelProgress = 0;
        _collectedForFeedbackCount = 0;
    }

    public override bool IsComplete()
    {
        return _match != null && _match.Participated && _match.Finished;
    }

    /// <summary>
    /// Without a match only the base time window counts; with one, a finished match ends the event
    /// early.
    /// </summary>
    public override bool IsActive()
    {
        return base.IsActive() && (_match == null || !_match.Finished);
    }

    /// <summary>
    /// A reward dialog is due once the player took part in a match that has finished.
    /// </summary>
    public override bool CanShowRewardDialog()
    {
        return IsComplete();
    }

    /// <summary>
    /// Rewards are granted only after the challenge service confirms them; a null rewards reply
    /// shows nothing.
    /// </summary>
    public override void ShowRewardDialog()
    {
        ServiceManager.ChallengeService.GetRewards(_match.ChallengeId, delegate(PlacementReward? data)
        {
            if (data != null)
            {
                Action action = delegate()
                {
                    ServiceManager.ChallengeService.ConfirmReward(_match.ChallengeId, delegate(bool success)
                    {
                        if (success)
                        {
                            for (int i = 0; i < data.Value.Rewards.Count; i++)
                            {
                                GiveReward(data.Value.Rewards[i]);
                            }
                        }
                    });
                };

                action();
                // The reward menu is queued straight away, without waiting for the confirmation
                // result; the rewards come after the dialogs' chain was pushed, so it goes last.
                GameManager.ActionFSM.PushLast(new ActionEventRewardMenu(data.Value.Rewards, string.Empty, string.Empty));
            }
        });
    }

    /// <summary>
    /// A warning is due only while quitting would lose items collected in this level.
    /// </summary>
    public override bool ShouldWarnOnGameEnd()
    {
        return IsActive() && _levelProgress > 0;
    }

    /// <summary>
    /// If the popup or its AcceptDeclineController is missing, declineCallback runs at once.
    /// </summary>
    public override void ShowWarningOnGameEnd(Action acceptCallback, Action declineCallback)
    {
        GameObject gameObject = MenuManager.PushMenu("WarnEventInProgressPopup", true);
        if (gameObject != null && gameObject.GetComponent<AcceptDeclineController>() != null)
        {
            gameObject.GetComponent<AcceptDeclineController>().Init(acceptCallback, declineCallback, string.Format("If you quit you will lose {0} {1} you have collected this level", _levelProgress, GoalName));
        }
        else
        {
            declineCallback();
        }
    }

    public override void PrintEventStatus()
    {
        base.PrintEventStatus();
        if (_goal != null)
        {
            Log.Debug(typeof(TeamCollectionEvent), string.Format("Team Goal {0}", GoalName));
        }
    }

    public override string GetEventTrackingName()
    {
        return string.Empty;
    }

    public override int GetEvenTrackingPercentCompletion()
    {
        return 0;
    }

    public const string TEAM_COLLECTION_EVENT_KEY = "team_collection";
    /// <summary>
    /// Goal and config id come from the serialized config template and survive the clone in
    /// InitWithMatch and Init.
    /// </summary>
    [SerializeField]
    [JsonInclude]
    private string _goal;
    [SerializeField]
    [JsonInclude]
    private string _configId;
    /// <summary>
    /// Rank-keyed rewards set by UpdateChallenge; null on a template that was never updated.
    /// </summary>
    private Dictionary<int, PlacementReward> _clanPlacements;
    private Dictionary<int, PlacementReward> _personalPlacements;
    /// <summary>
    /// Set by both UpdateChallenge overloads; the reward getters and GetPersistedStartTimestamp
    /// read it.
    /// </summary>
    private IChallenge _challenge;
    /// <summary>
    /// Set only from a match; it drives IsActive and IsComplete and supplies the challenge id used
    /// to submit progress and claim rewards.
    /// </summary>
    private IChallengeMatch _match;
}
