/*
 * Mirrors the client's challenge manager into two lists of team-collection events, one for current
 * matches and one for upcoming challenges, and forwards reward, confirmation, leaderboard and
 * progress requests, answering each through a callback. Init subscribes updateCurrentMatches to
 * the manager's change event and then runs it once. Each run rebuilds both dictionaries from the
 * manager and raises TEAM_COLLECTION_EVENT_CHANGED. Disable clears both dictionaries and sets a
 * flag that makes the requests answer failure at once. Enable only resets the flag, so the
 * dictionaries stay null until the next change notification. GetClansWithMatchLeaderboard chains a
 * match leaderboard fetch with a clan search, sharing one cached list and one pending callback
 * field.
 */
using UnityEngine;
using System.Collections.Generic;

using LitJson;
using gs.data;

using System;
using System.Linq;

/// <summary>
/// Result of a reward query, filled by getPlacement from the server dictionary; fields missing from
/// that dictionary keep their default of null or 0.
/// </summary>
public struct PlacementReward
{
    public string MatchId;
    public int ClanRank;
    public long ClanCollected;
    public int PlayerRank;
    public int PlayerContribution;
    public List<RedeemableItem> Rewards;

    public string GetRankString()
    {
        return IntRankToString(PlayerRank);
    }

    /// <summary>
    /// Returns the rank as plain decimal digits, so 3 becomes "3" and 0 becomes "0".
    /// </summary>
    public static string IntRankToString(int rank)
    {
        string ret = rank.ToString();
        return ret;
    }
}

public class ChallengeService : MonoBehaviour, IChallengeService
{
    /// <summary>
    /// Holds the last clan leaderboard built by getMatchLeaderboardCallback. Only one waiting
    /// callback is held, so a second request made before the first resolves replaces the first
    /// caller's callback.
    /// </summary>
    List<ClanLeaderboardData> _cachedLeaderboard = null;
    Action<List<ClanLeaderboardData>> _cachedLeaderboardCallback = null;

    /// <summary>
    /// Null while the client's ChallengeManager is null; Init checks for this before registering.
    /// </summary>
    public LANVANIAEvent OnChallengeUpdate
    {
        get
        {
            LANVANIAEvent ret = null;
            if (ServiceManager.M3AClient.ChallengeManager != null)
            {
                ret = ServiceManager.M3AClient.ChallengeManager.OnChallengeChanges;
            }
            return ret;
        }
    }

    /// <summary>
    /// Each read returns a new copy of the dictionary's values, or null when disabled or when there
    /// are no current matches.
    /// </summary>
    public List<SocialEvent> CurrentTeamEvents
    {
        get
        {
            List<SocialEvent> ret = null;
            if (_current != null)
            {
                ret = new List<SocialEvent>(_current.Values);
            }
            return ret;
        }
    }

    public List<SocialEvent> UpcomingTeamEvents
    {
        get
        {
            List<SocialEvent> ret = null;
            if (_upcoming != null)
            {
                ret = new List<SocialEvent>(_upcoming.Values);
            }
            return ret;
        }
    }

    /// <summary>
    /// Both dictionaries are keyed by event id and set to null by Disable, or when the manager
    /// reports nothing to show.
    /// </summary>
    Dictionary<string, SocialEvent> _upcoming;
    Dictionary<string, SocialEvent> _current;

    bool _enabled = true;

    /// <summary>
    /// Keys of the reward dictionary that getPlacement reads.
    /// </summary>
    const string REWARDS = "r", MATCHID = "m";
    const string CLANRANK = "cr", CLANAMOUNT = "cc", PLAYERRANK = "pr", PLAYERAMOUNT = "pc";

    public void Init()
    {
        if (OnChallengeUpdate != null)
        {
            // Registration comes before the first refresh, so a change raised afterwards is not
            // missed.
            OnChallengeUpdate.Register(updateCurrentMatches);
        }
        updateCurrentMatches();
    }

    public void Enable()
    {
        _enabled = true;
    }

    public void Disable()
    {
        _current = null;
        _upcoming = null;
        _enabled = false;
    }

    /// <summary>
    /// The callback gets null when disabled, on a server error, or when the reply lacks a match id
    /// or any reward item.
    /// </summary>
    public void GetRewards(string challengeId, Action<PlacementReward?> callback)
    {
        if (_enabled)
        {
            ServiceManager.M3AClient.ChallengeManager.GetRewards(challengeId,
            (ChallengeError error, IDictionary<string, object> rewards) =>
            {
                if (error == ChallengeError.None)
                {
                    Util.SafeInvoke(callback, getPlacement(rewards));
                }
                else
                {
                    Util.SafeInvoke<PlacementReward?>(callback, null);
                }
            });
        }
        else
        {
            Util.SafeInvoke<PlacementReward?>(callback, null);
        }
    }

    public void ConfirmReward(string challengeId, Action<bool> callback)
    {
        if (_enabled)
        {
            ServiceManager.M3AClient.ChallengeManager.ConfirmReward(challengeId,
            (ChallengeError error) =>
            {
                Util.SafeInvoke(callback, error == ChallengeError.None);
            });
        }
        else
        {
            callback(false);
        }
    }

    /// <summary>
    /// On success, members of the player's own clan who are missing from the result are appended
    /// with Rank 0. The received list is changed in place and handed on.
    /// </summary>
    public void GetClanLeaderboard(string challengeId, Action<bool, List<ChallengeLeaderboardData>> callback)
    {
        IChallengeMatch mtch = ServiceManager.M3AClient.ChallengeManager.GetMatch(challengeId);

        if (_enabled && mtch != null)
        {
            mtch.GetClanLeaderboard(
            (ChallengeError error, List<ChallengeLeaderboardData> data) =>
            {
                //Inject clanmpembers who haven't pariticpated
                if (error == ChallengeError.None && data != null)
                {
                    // Holds the Id of every entry already returned, so that each clan member is
                    // appended at most once.
                    var clansAlreadyPresent = new HashSet<string>();

                    for (var i = 0; i < data.Count; i++)
                    {
                        clansAlreadyPresent.Add(data[i].Id);
                    }

                    if (ServiceManager.ClanService != null && ServiceManager.ClanService.MyClan != null && ServiceManager.ClanService.MyClan.ClanPlayers != null)
                    {
                        foreach (var m in ServiceManager.ClanService.MyClan.ClanPlayers.Keys)
                        {
                            if (!clansAlreadyPresent.Contains(m))
                            {
                                ChallengeLeaderboardData cld = new ChallengeLeaderboardData();
                                cld.Rank = 0;
                                cld.Id = m;
                                data.Add(cld);
                            }
                        }
                    }
                    Util.SafeInvoke(callback, error == ChallengeError.None, data);
                }
                else
                {
                    Util.SafeInvoke(callback, false, data);
                }
            });
        }
        else
        {
            Util.SafeInvoke<bool, List<ChallengeLeaderboardData>>(callback, false, null);
        }
    }

    /// <summary>
    /// Passes the server list through unchanged; success means ChallengeError.None.
    /// </summary>
    public void GetMatchLeaderboard(string challengeId, Action<bool, List<ChallengeLeaderboardData>> callback)
    {
        IChallengeMatch mtch = ServiceManager.M3AClient.ChallengeManager.GetMatch(challengeId);

        if (_enabled && mtch != null)
        {
            mtch.GetMatchLeaderboard(
            (ChallengeError error, List<ChallengeLeaderboardData> data) =>
            {
                Util.SafeInvoke(callback, error == ChallengeError.None, data);
            });
        }
        else
        {
            Util.SafeInvoke<bool, List<ChallengeLeaderboardData>>(callback, false, null);
        }
    }

    /// <summary>
    /// Stores the callback and then starts a fetch. If an earlier fetch left a cache, the caller is
    /// answered at once with that cache, and the pending callback is cleared, so the new fetch only
    /// refreshes the cache. For example, the first call waits for the search; a later call gets the
    /// previous list immediately. When the fetch fails synchronously, the failure branch has
    /// already answered and cleared the callback, so the caller is not answered twice.
    /// </summary>
    public void GetClansWithMatchLeaderboard(string challengeId, Action<List<ClanLeaderboardData>> callback)
    {
        _cachedLeaderboardCallback = callback;
        this.GetMatchLeaderboard(challengeId, this.getMatchLeaderboardCallback);

        if (_cachedLeaderboard != null && _cachedLeaderboardCallback != null)
        {
            Util.SafeInvoke(callback, _cachedLeaderboard);
            _cachedLeaderboardCallback = null;
        }
    }

    /// <summary>
    /// The cache is reset to an empty list before the clan search. A call made while the search is
    /// pending receives that empty list. Placements whose clan the search doesn't return are
    /// dropped, and order follows the placements. On a search error the cache stays empty and the
    /// waiting callback is not called. A failed fetch hands the waiting callback the cache as it is,
    /// null before any fetch has succeeded.
    /// </summary>
    private void getMatchLeaderboardCallback(bool success, List<ChallengeLeaderboardData> placements)
    {
        if (success && placements != null)
        {
            _cachedLeaderboard = new List<ClanLeaderboardData>();
            var clanNames = new List<string>();

            for (var i = 0; i < placements.Count; i++)
            {
                clanNames.Add(placements[i].Id);
            }

            ServiceManager.ClanService.Search(clanNames, result =>
            {
                if (result.error == null && result.clans != null)
                {
                    Dictionary<string, ClanModel> clans = new Dictionary<string, ClanModel>();

                    for (var i = 0; i < result.clans.Count; i++)
                    {
                        // When two search results share a UniqueID, the later one wins.
                        clans[result.clans[i].UniqueID] = result.clans[i];
                    }

                    for (var i = 0; i < placements.Count; i++)
                    {
                        var placement = placements[i];
                        // Placements with a null Id, or whose clan the search did not return, are
                        // skipped.
                        if (placement.Id != null && clans.ContainsKey(placement.Id))
                        {
                            _cachedLeaderboard.Add(new ClanLeaderboardData(placement, clans[placement.Id]));
                        }
                    }

                    if (_cachedLeaderboard != null && _cachedLeaderboardCallback != null)
                    {
                        Util.SafeInvoke(_cachedLeaderboardCallback, _cachedLeaderboard);
                        _cachedLeaderboardCallback = null;
                    }
                }
            });
        }
        else
        {
            Util.SafeInvoke(_cachedLeaderboardCallback, _cachedLeaderboard);
            _cachedLeaderboardCallback = null;
        }
    }

    /// <summary>
    /// The callback receives whether the call succeeded and the participated flag; when disabled or
    /// when the match is unknown it receives false, false.
    /// </summary>
    public void UpdateProgress(string challengeId, int amount, Action<bool, bool> callback)
    {
        IChallengeMatch mtch = ServiceManager.M3AClient.ChallengeManager.GetMatch(challengeId);
        if (_enabled && mtch != null)
        {
            mtch.UpdateProgress(amount, (error, participated) =>
            {
                Util.SafeInvoke(callback, error == ChallengeError.None, participated);
            });
        }
        else
        {
            Util.SafeInvoke(callback, false, false);
        }
    }

    /// <summary>
    /// Brings _current into line with the manager's current matches, then does the same for
    /// _upcoming with the upcoming challenges. It always ends by raising the world event, even when
    /// disabled.
    /// </summary>
    void updateCurrentMatches()
    {
        List<IChallengeMatch> matches = ServiceManager.M3AClient.ChallengeManager.CurrentMatches;
        if (_enabled && matches != null && matches.Count > 0)
        {
            if (_current == null)
            {
                _current = new Dictionary<string, SocialEvent>();
            }
            // Starts as every key already present. Each key seen again is removed, and whatever
            // remains is stale. For example, with A and B held and matches A and C, B is left here
            // and removed below, while C is added.
            HashSet<string> currents = new HashSet<string>(_current.Keys);

            for (var i = 0; i < matches.Count; i++)
            {
                // The lookup uses the match's ChallengeId, while new entries are stored under the
                // generated event's EventId.
                if (_current.ContainsKey(matches[i].ChallengeId))
                {
                    currents.Remove(matches[i].ChallengeId);
                    TeamCollectionEvent clan = _current[matches[i].ChallengeId] as TeamCollectionEvent;
                    if (clan != null)
                    {
                        // An existing TeamCollectionEvent is updated in place rather than
                        // replaced, so references to it stay valid.
                        clan.UpdateChallenge(matches[i]);
                    }
                    else
                    {
                        SocialEvent e = GenerateEvent(matches[i]);
                        _current[e.EventId] = e;
                    }
                }
                else
                {
                    SocialEvent newEvent = this.GenerateEvent(matches[i]);

                    if (newEvent != null)
                    {
                        _current[newEvent.EventId] = newEvent;
                    }
                    else
                    {
                        // A match whose config id has no configured event is left out of _current.
                        Log.Warning(this, "Invalid Match found for client, missing challenge event: " + matches[i].ConfigId);
                    }
                }

            }
            foreach (var ev in currents)
            {
                _current.Remove(ev);
            }
        }
        else
        {
            // A null or empty match list, or the disabled state, drops every current event.
            _current = null;
        }

        {
            List<IChallenge> upcoming = ServiceManager.M3AClient.ChallengeManager.UpcomingChallenges;

            if (_enabled && upcoming != null)
            {
                if (_upcoming == null)
                {
                    _upcoming = new Dictionary<string, SocialEvent>();
                }
                // Same stale-key approach as for current matches: ids not produced again in this
                // pass are removed after the loop.
                HashSet<string> staleUpcoming = new HashSet<string>(_upcoming.Keys);

                for (int i = 0; i < upcoming.Count; i++)
                {
                    IChallenge challenge = upcoming[i];
                    if (challenge != null)
                    {
                        // A new event is built for every challenge, even one already held; when an
                        // existing one is updated in place, the new object is discarded.
                        SocialEvent newEvent = GenerateEvent(challenge);
                        if (newEvent != null)
                        {
                            staleUpcoming.Remove(newEvent.EventId);
                            // An active challenge is taken out of the upcoming list rather than
                            // kept there. The warning marks the case where it is also among the
                            // current events.
                            if (newEvent.IsActive())
                            {
                                if (_current != null && _current.ContainsKey(newEvent.EventId))
                                {
                                    Log.Warning(this, "there should not be a reversion of a current event to upcoming - this means a match has been made and discarded: " + newEvent.EventId);
                                }

                                if (_upcoming != null && _upcoming.ContainsKey(newEvent.EventId))
                                {
                                    Log.Debug(this, string.Format("Challenge {0} is upcoming but active, ensure a match is being fetched", newEvent.EventId));
                                    _upcoming.Remove(newEvent.EventId);
                                }
                            }
                            else
                            {
                                if (_upcoming.ContainsKey(newEvent.EventId))
                                {
                                    TeamCollectionEvent clanCollection = _upcoming[newEvent.EventId] as TeamCollectionEvent;
                                    if (clanCollection != null)
                                    {
                                        clanCollection.UpdateChallenge(challenge);
                                    }
                                    else
                                    {
                                        _upcoming[newEvent.EventId] = newEvent;
                                    }

                                }
                                else
                                {
                                    _upcoming.Add(newEvent.EventId, newEvent);
                                }
                            }
                        }
                    }
                }
                foreach (var id in staleUpcoming)
                {
                    _upcoming.Remove(id);
                }
            }
            else
            {
                _upcoming = null;
            }

            // The flag is true only when at least one current event exists.
            WorldEventManager.TriggerEvent(WorldEventType.TEAM_COLLECTION_EVENT_CHANGED, CurrentTeamEvents != null && CurrentTeamEvents.Count > 0);
        }

    }

    /// <summary>
    /// Scans the configured team-collection events in order, and the first whose ConfigId equals
    /// the match's is initialised with it. It returns null, with a warning, when none matches, and
    /// returns null silently for a null match.
    /// </summary>
    SocialEvent GenerateEvent(IChallengeMatch match)
    {
        List<TeamCollectionEvent> configured = GameConfig.instance.Events.TeamCollection.Events;
        TeamCollectionEvent gen = null;

        if (match != null)
        {
            for (int i = 0; i < GameConfig.instance.Events.TeamCollection.Events.Count; i++)
            {
                if (configured[i] != null && configured[i].ConfigId != null && configured[i].ConfigId.Equals(match.ConfigId))
                {
                    gen = configured[i].InitWithMatch(match);
                    break;
                }
            }

            if (gen == null)
            {
                Log.Warning(this, "missing config for challenge");
            }
        }

        return gen;
    }


    /// <summary>
    /// Same search as the overload above, but builds the event from a challenge that has no match
    /// yet, through Init.
    /// </summary>
    SocialEvent GenerateEvent(IChallenge challenge)
    {
        List<TeamCollectionEvent> configured = GameConfig.instance.Events.TeamCollection.Events;
        TeamCollectionEvent gen = null;

        if (challenge != null)
        {
            for (int i = 0; i < GameConfig.instance.Events.TeamCollection.Events.Count; i++)
            {
                if (configured[i] != null && configured[i].ConfigId != null && configured[i].ConfigId.Equals(challenge.ConfigId))
                {
                    gen = configured[i].Init(challenge);
                    break;
                }
            }

            if (gen == null)
            {
                Log.Warning(this, "missing config for challenge");
            }
        }

        return gen;
    }

    /// <summary>
    /// Each field is copied only when Data.Has reports the key with that type. Reward entries
    /// without an id are dropped, and a missing amount gives quantity 0. For example, m set to "x"
    /// and r holding one entry with only an id gives MatchId "x", one item of quantity 0 and ranks
    /// of 0. The result is returned only when MatchId is set and at least one reward item was read.
    /// </summary>
    PlacementReward? getPlacement(IDictionary<string, object> data)
    {
        PlacementReward? ret = null;
        if (data != null)
        {
            PlacementReward placement = new PlacementReward();
            if (Data.Has<string>(data, MATCHID))
            {
                placement.MatchId = Data.Get<string>(data, MATCHID);
            }
            if (Data.Has<int>(data, CLANRANK))
            {
                placement.ClanRank = Data.Get<int>(data, CLANRANK);
            }
            if (Data.Has<long>(data, CLANAMOUNT))
            {
                placement.ClanCollected = Data.Get<long>(data, CLANAMOUNT);
            }
            if (Data.Has<int>(data, PLAYERRANK))
            {
                placement.PlayerRank = Data.Get<int>(data, PLAYERRANK);
            }
            if (Data.Has<int>(data, PLAYERAMOUNT))
            {
                placement.PlayerContribution = Data.Get<int>(data, PLAYERAMOUNT);
            }

            if (Data.Has<IList<object>>(data, REWARDS))
            {
                placement.Rewards = new List<RedeemableItem>();

                IList<object> r = Data.Get<IList<object>>(data, REWARDS);

                for (int i = 0; i < r.Count; i++)
                {
                    object o = r[i];
                    int quantity = Data.Opt<int>(o, "amount", 0);
                    string id = Data.Opt<string>(o, "id", null);

                    if (id != null)
                    {
                        placement.Rewards.Add(RedeemableItem.Create(id, quantity));
                    }
                }
            }

            if (placement.Rewards != null && placement.Rewards.Count > 0 && placement.MatchId != null)
            {
                ret = placement;
            }
            else
            {
                Log.Warning(this, "invalid reward object recieved - could not find necessary data");
            }

        }
        return ret;
    }

}
