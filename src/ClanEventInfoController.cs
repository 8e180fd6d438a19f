/*
 * Shows a compact panel for the current clan team event: prize icon, title, goal piece icon, time
 * left, and the player's clan rank and collected count. OnEnable subscribes to ticks and to team
 * event changes, loads the data and hides the main panel. The panel becomes visible only after the
 * match leaderboard request succeeds in updatePlacement. Ticks drive a cycle timer over the events
 * and the countdown, and reload restarts both when the event list changes.
 */
using System;
using System.Collections.Generic;
using LevelEditor;
using UnityEngine;
using UnityEngine.UI;

public class ClanEventInfoController : MonoBehaviour
{
    public GameObject MainPanel;
    public Image PrizeIcon;
    public Text TitleLabel;
    public Text TimeLeftLabel;
    public Text RankLabel;
    public Text CollectedLabel;
    public Image PieceIcon;

    private List<SocialEvent> _clanEvents;
    private SocialEvent _currentEvent;
    private CycleTimer _cycleTimer;
    /// <summary>
    /// Rich text color wrapped around the rank and passed into the collection text.
    /// </summary>
    private string _textHighlightColor = "#411C00FF";

    void OnEnable()
    {
        WorldEventManager.RegisterForEvent(WorldEventType.TICK, onTick);
        WorldEventManager.RegisterForEvent(WorldEventType.TEAM_COLLECTION_EVENT_CHANGED, reload);
        RefreshData();
        onTick();
        
        if (MainPanel != null)
        {
            MainPanel.SetActive(false);
        }
    }

    void OnDisable()
    {
        WorldEventManager.UnRegisterForEvent(WorldEventType.TICK, onTick);
        WorldEventManager.UnRegisterForEvent(WorldEventType.TEAM_COLLECTION_EVENT_CHANGED, reload);
    }

    /// <summary>
    /// The countdown reads _currentEvent. RefreshData always sets it whenever the list has events
    /// and a timer exists.
    /// </summary>
    private void onTick(object param = null)
    {
        if (_clanEvents != null && _clanEvents.Count > 0 && _cycleTimer != null)
        {
            if (_cycleTimer.OnTick())
            {
                loadNextEvent();
            }

            if (TimeLeftLabel != null)
            {
                // The end time is in seconds and is converted to a DateTime before UtcNow is
                // subtracted. The difference is then formatted as the timer text.
                TimeSpan time = Util.GetDateTimeFromSeconds(_currentEvent.GetEndTime()) - DateTime.UtcNow;
                TimeLeftLabel.text = Util.GetTimerString(time);
            }
        }
        else
        {
            // With no events, the panel is hidden and ticks stop. They resume when OnEnable
            // runs again or the team events change.
            if (MainPanel != null)
            {
                MainPanel.SetActive(false);
            }
            WorldEventManager.UnRegisterForEvent(WorldEventType.TICK, onTick);
        }
    }

    /// <summary>
    /// Each call rebuilds the timer and restarts from the first event. The detail widgets and the
    /// leaderboard request are filled only for an active TeamCollectionEvent; otherwise the panel
    /// is hidden.
    /// </summary>
    private void RefreshData()
    {
        _clanEvents = ServiceManager.ChallengeService.CurrentTeamEvents;
        if (_clanEvents != null && _clanEvents.Count > 0)
        {
            _currentEvent = _clanEvents[0];
            _cycleTimer = new CycleTimer(TimeSpan.TicksPerSecond * 30, _clanEvents.Count);
        }
        else
        {
            _cycleTimer = null;
            _currentEvent = null;
        }

        TeamCollectionEvent teamEvent = _currentEvent as TeamCollectionEvent;
        if (teamEvent != null && teamEvent.IsActive())
        {
            if (PrizeIcon != null)
            {
                Sprite eventIcon = teamEvent.GetIcon();
                if (eventIcon != null)
                {
                    PrizeIcon.sprite = eventIcon;
                }
            }

            if (TitleLabel != null)
            {
                TitleLabel.text = teamEvent.Name;
            }

            if (PieceIcon != null && !string.IsNullOrEmpty(teamEvent.GoalName))
            {
                // GoalName is looked up as a level editor block type to get the piece sprite. A
                // null sprite keeps the previous one.
                Sprite pieceSprite = LevelEditorUtil.GetSpriteForBlockType(teamEvent.GoalName);
                if (pieceSprite != null)
                {
                    PieceIcon.sprite = pieceSprite;
                }
            }
            
            ServiceManager.ChallengeService.GetMatchLeaderboard(teamEvent.EventId, updatePlacement);
        }
        else if (MainPanel != null)
        {
            MainPanel.SetActive(false);
        }
    }

    /// <summary>
    /// If the player's clan is absent from the list, the rank shows the localized last-place text
    /// and pieces stay 0. The first entry whose Id equals the clan UniqueID wins. A failed request
    /// changes nothing and does not show the panel.
    /// </summary>
    private void updatePlacement(bool success, List<ChallengeLeaderboardData> leaderboard)
    {
        string clanId = null;
        if (ServiceManager.ClanService != null && ServiceManager.ClanService.MyClan != null)
        {
            clanId = ServiceManager.ClanService.MyClan.UniqueID;
        }

        if (success && leaderboard != null)
        {
            string rank = Localizer.Key("challenge_last_place");
            long pieces = 0;
            for (int i = 0; i < leaderboard.Count; i++)
            {
                if (leaderboard[i].Id.Equals(clanId))
                {
                    rank = leaderboard[i].Rank.ToString();
                    pieces = leaderboard[i].Score;
                    break;
                }
            }

            if (RankLabel != null)
            {
                RankLabel.text = Localizer.Key("clan_rank") + ": <color=" + _textHighlightColor + ">" + rank + "</color>";
            }

            if (CollectedLabel != null)
            {
                CollectedLabel.text = Localizer.Key("collection_label", _textHighlightColor, pieces.ToString());
            }
            
            if (MainPanel != null)
            {
                MainPanel.SetActive(true);
            }
        }
        
    }

    /// <summary>
    /// Removes and then adds the tick handler, so ticking is active again even if onTick
    /// unsubscribed itself when no events existed.
    /// </summary>
    private void reload(object obj)
    {
        WorldEventManager.UnRegisterForEvent(WorldEventType.TICK, onTick);
        WorldEventManager.RegisterForEvent(WorldEventType.TICK, onTick);
        RefreshData();
    }

    /// <summary>
    /// Only changes which event the countdown uses. The icon, title and placement set by
    /// RefreshData are not updated here.
    /// </summary>
    private void loadNextEvent()
    {
        if (_cycleTimer != null)
        {
            _currentEvent = _clanEvents[_cycleTimer.Index];
        }
    }
}
