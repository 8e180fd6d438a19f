/*
 * Drives a clan event screen that rotates through the current team events and shows each event's
 * icon, name, time left, prize tiers and a leaderboard. Init takes the event list from the
 * challenge service and builds a cycle timer. On each world tick the timer decides when to
 * advance, and loadNextEvent then updates the banner. At most once per three seconds,
 * loadNextEvent also reloads the prize list and requests a leaderboard. IsPackLeaderboard picks
 * the callback: the pack view lists members of the player's own clan, and the other view lists
 * clans. Both callbacks read _currentEvent for reward and goal data.
 */
using System;
using System.Collections.Generic;
using LevelEditor;
using UnityEngine;
using UnityEngine.UI;

public class ClanEventController : MonoBehaviour
{
    /// <summary>
    /// Minimum gap, in seconds of Time.time, between prize and leaderboard reloads in
    /// loadNextEvent. _cacheTime holds the time of the last reload and starts at 0.
    /// </summary>
    private const float CACHE_TIME = 3f;
    private float _cacheTime;

    [Header("Prize Banner")]
    public Image EventPrizeIcon;
    public Text EventNameLabel;
    public Text EventDescriptionLabel;
    public Text EventTimeLeftLabel;
    
    [Header("Prize List")] 
    public List<PlacementView> Placements;

    [Header("Leaderboard")]
    public GameObject LBEntryPrefab;
    public RectTransform LBScrollView;
    
    private List<SocialEvent> _teamEvents;
    private CycleTimer _cycleTimer;
    private SocialEvent _currentEvent;
    /// <summary>
    /// When true, personal placements are paired with the clan-member leaderboard. When false, clan
    /// placements are paired with the clan leaderboard.
    /// </summary>
    public bool IsPackLeaderboard = true;

    /// <summary>
    /// Height in units given to each leaderboard row when the scroll content is resized.
    /// </summary>
    private float _lbEntrySize = 50f;

    /// <summary>
    /// Subscribes to ticks before Init runs. Until Init creates a cycle timer, onTick only updates
    /// the time-left label.
    /// </summary>
    public void Start()
    {
        WorldEventManager.RegisterForEvent(WorldEventType.TICK, onTick);
    }

    public void Init()
    {
        // Clearing the timer first means a null or empty event list leaves onTick with no
        // rotation.
        _cycleTimer = null;
        _teamEvents = ServiceManager.ChallengeService.CurrentTeamEvents;

        if (_teamEvents != null && _teamEvents.Count > 0)
        {
            // TimeSpan.TicksPerSecond * 30 is a 30-second period in ticks. The timer also gets the
            // event count, and its Index chooses which event loadNextEvent shows.
            _cycleTimer = new CycleTimer(TimeSpan.TicksPerSecond * 30, _teamEvents.Count);
            loadNextEvent();
        }
    }
    
    /// <summary>
    /// Callback for GetClanLeaderboard. On failure or null data the existing rows stay. Otherwise
    /// every child of the scroll view is destroyed and the rows are rebuilt.
    /// </summary>
    public void LoadEventPackLeaderboard(bool success, List<ChallengeLeaderboardData> placements)
    {
        if (LBEntryPrefab != null && LBScrollView != null)
        {
            if (success && placements != null)
            {
                foreach (Transform transform in LBScrollView.transform)
                {
                    Destroy(transform.gameObject);
                }

                int container = 0;
                for (int i = 0; i < placements.Count; i++)
                {
                    
                    GameObject lbEntry = Instantiate(LBEntryPrefab);
                    // Only placements whose Id belongs to a player in MyClan are parented and
                    // counted. Other instances are destroyed.
                    if (lbEntry != null 
                         && ServiceManager.ClanService.MyClan != null 
                         && placements[i].Id != null 
                         && ServiceManager.ClanService.MyClan.ClanPlayers.ContainsKey(placements[i].Id))
                    {
                        container++;
                        lbEntry.transform.SetParent(LBScrollView.transform);
                        Util.ResetTransformLocal(lbEntry);
                        ClanLeaderboardElement lbScript = lbEntry.GetComponent<ClanLeaderboardElement>();

                        // Rewards and goal name come from whichever event is current when the
                        // response arrives.
                        TeamCollectionEvent tce = _currentEvent as TeamCollectionEvent;
                        if (lbScript != null && tce != null)
                        {
                            lbScript.InitPlayerElement(placements[i],
                                ServiceManager.ClanService.MyClan.ClanPlayers[placements[i].Id],
                                tce.GetPlayerRewards(placements[i].Rank), tce.GoalName);
                        }
                    }
                    else if (lbEntry != null)
                    {
                        Destroy(lbEntry);
                    }
                }
                
                // Only rows kept for clan members are counted, so the height covers them alone.
                // With 3 kept rows the height is 50 * 3 + (2 * 3 - 1) = 155.
                LBScrollView.sizeDelta = new Vector2(LBScrollView.sizeDelta.x, (_lbEntrySize * container) + (2 * container - 1));
            }
        }
    }

    /// <summary>
    /// Callback for GetClansWithMatchLeaderboard. It rebuilds the scroll view with one row per clan
    /// entry, and each row gets the clan data plus the current event's clan rewards for its rank.
    /// </summary>
    private void loadedMatchLeaderboard(List<ClanLeaderboardData> leaderboard)
    {
        if (LBEntryPrefab != null && LBScrollView != null && leaderboard != null)
        {
            foreach (Transform transform in LBScrollView.transform)
            {
                Destroy(transform.gameObject);
            }

            int offsetIndex = 0;
            for (int i = 0; i < leaderboard.Count; i++)
            {
                GameObject lbEntry = Instantiate(LBEntryPrefab);
                if (lbEntry != null)
                {
                    offsetIndex++;
                    
                    lbEntry.transform.SetParent(LBScrollView.transform);
                    Util.ResetTransformLocal(lbEntry);

                    TeamCollectionEvent tce = _currentEvent as TeamCollectionEvent;
                    ClanLeaderboardElement lbScript = lbEntry.GetComponent<ClanLeaderboardElement>();
                    if (lbScript != null)
                    {
                        lbScript.InitClanElement(leaderboard[i], leaderboard[i].ClanData, tce.GetClanRewards(leaderboard[i].Rank), tce.GoalName);
                    }
                }
            }
            
            LBScrollView.sizeDelta = new Vector2(LBScrollView.sizeDelta.x, (_lbEntrySize * offsetIndex) + (2 * offsetIndex - 1));
        }
    }

    /// <summary>
    /// Advances the rotation when the cycle timer returns true, then refreshes the time-left text.
    /// A missing or inactive event shows the coming-soon text instead.
    /// </summary>
    private void onTick(object param = null)
    {
        if (_cycleTimer != null && _cycleTimer.OnTick())
        {
            loadNextEvent();
        }
        
        if (EventTimeLeftLabel != null)
        {
            if (_currentEvent != null && _currentEvent.IsActive())
            {
                EventTimeLeftLabel.text = Localizer.Key("clan_challenge_time",
                    TimeFormatting.CountdownDisplayTime(Util.GetDateTimeFromSeconds(_currentEvent.GetEndTime())));
            }
            else
            {
                EventTimeLeftLabel.text = Localizer.Key("event_coming_soon");
            }
        }
    }

    private void loadNextEvent()
    {
        if (_teamEvents != null && _teamEvents.Count > 0 && _cycleTimer != null)
        {
            _currentEvent = _teamEvents[_cycleTimer.Index];
            TeamCollectionEvent tCE = _currentEvent as TeamCollectionEvent;
            if (tCE != null)
            {
                Sprite eventIcon = tCE.GetIcon();
                if (EventPrizeIcon != null)
                {
                    EventPrizeIcon.sprite = eventIcon;
                }

                if (EventNameLabel != null)
                {
                    EventNameLabel.text = tCE.Name;
                }

                // A rotation changes the banner at once. The prize views and the leaderboard
                // request are skipped if the last reload was three seconds ago or less.
                if (Time.time > _cacheTime + CACHE_TIME)
                {
                    Dictionary<int, PlacementReward> rewards;

                    if (IsPackLeaderboard)
                    {
                        rewards = tCE.GetPersonalPlacements();
                    }
                    else
                    {
                        rewards = tCE.GetClanPlacements();
                    }

                    if (Placements != null && rewards != null)
                    {
                        for (int i = 0; i < Placements.Count; i++)
                        {
                            PlacementView placement = Placements[i];

                            // A placement view whose Rank has no reward entry keeps what it showed
                            // before.
                            if (rewards.ContainsKey(placement.Rank))
                            {
                                placement.InitFromPlacement(rewards[placement.Rank]);
                            }
                        }
                    }

                    if (IsPackLeaderboard)
                    {
                        ServiceManager.ChallengeService.GetClanLeaderboard(tCE.EventId, LoadEventPackLeaderboard);
                    }
                    else
                    {
                        ServiceManager.ChallengeService.GetClansWithMatchLeaderboard(tCE.EventId, loadedMatchLeaderboard);
                    }

                    // The time is stamped when the request is sent, not when its response arrives.
                    _cacheTime = Time.time;
                }
            }
        }
    }
}
