/*
 * Shows a badge for the first team collection event reported by the challenge service, with its
 * prize icon and, while the event is active, the player's clan rank on its match leaderboard.
 * setVisible picks the event, clears the rank, requests the leaderboard asynchronously and then
 * hands off to the base class. updateRank fills the label when the callback returns. A change
 * notification runs setVisible again, and the listener is removed on destroy.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TeamCollectionEventBadgeController : EventBadgeController
{
    public Text RankLabel;
    public Image PrizeImage;

    protected override void setVisible()
    {
        List<SocialEvent> currentEvents = ServiceManager.ChallengeService.CurrentTeamEvents;
        // Only the first event is used, and a null or empty list clears _evt.
        if (currentEvents != null && currentEvents.Count > 0)
        {
            _evt = currentEvents[0];
        }
        else
        {
            _evt = null;
        }

        if (_evt != null)
        {
            if (_evt.IsActive())
            {
                ServiceManager.ChallengeService.GetMatchLeaderboard(_evt.EventId, updateRank);
            }
            // Clears any previous rank so it stays blank until updateRank finds this clan.
            if (RankLabel != null) RankLabel.text = string.Empty;            
            if (PrizeImage != null)
            {
                Sprite icon = _evt.GetIcon();
                if (icon != null)
                {
                    PrizeImage.sprite = icon;
                }
            }
        }
        base.setVisible();
    }

    protected override void registerForEvents()
    {
        WorldEventManager.RegisterForEvent(WorldEventType.TEAM_COLLECTION_EVENT_CHANGED, onEventStatusChanged);
        base.registerForEvents();        
    }

    protected override void onTick(object param = null)
    {
        base.onTick();
    }

    public override void OnClick()
    {
        // The shared flag is set even when there is no event, which blocks repeated presses.
        if (StatusMenu.instance != null && !StatusMenu.instance.EventBadgePressed)
        {
            StatusMenu.instance.EventBadgePressed = true;
            if (_evt != null)
            {
                _evt.ShowIntroDialog();
                GameManager.ActionFSM.PushChain(true);
            }
        }
    }

    protected override void OnDestroy()
    {
        WorldEventManager.UnRegisterForEvent(WorldEventType.TEAM_COLLECTION_EVENT_CHANGED, onEventStatusChanged);
        base.OnDestroy();
    }

    /// <summary>
    /// Stops at the first entry whose Id equals the clan's UniqueID; failure, null data, no clan or
    /// no match leave the label unchanged.
    /// </summary>
    private void updateRank(bool success, List<ChallengeLeaderboardData> data)
    {
        ClanModel myClan = ServiceManager.ClanService.MyClan;

        if (success && data != null && myClan != null)
        {
            foreach (ChallengeLeaderboardData lbEntry in data)
            {
                if (lbEntry.Id != null && lbEntry.Id.Equals(ServiceManager.ClanService.MyClan.UniqueID))
                {
                    RankLabel.text = lbEntry.Rank.ToString();
                    break;
                }
            }
        }
    }

    protected override void onEventStatusChanged(object param = null)
    {
        setVisible();
    }
}
