/*
 * Extends the leaderboard row for a PVP event. InitWithEvent stores the event before calling the
 * base Init, because the overridden SetRank runs during Init and reads the event to decide the
 * participation reward icon. Along with the rank text, it switches the top-three placement and
 * reward icons, and the overridden setLocal switches between a local and a friend background.
 */
using UnityEngine;
using UnityEngine.UI;


public class PVPLeaderboardItem : BasicLeaderboardItem
{
    [Header("Placement Icons")]
    public GameObject FirstPlaceIcon;
    public GameObject SecondPlaceIcon;
    public GameObject ThirdPlaceIcon;

    [Header("Rewards Icons")]
    public GameObject FirstPlaceRewardIcon;
    public GameObject SecondPlaceRewardIcon;
    public GameObject ThirdPlaceRewardIcon;
    public GameObject ParticipationPlaceRewardIcon;

    [Header("Backgrounds")]
    public GameObject LocalBackground;
    public GameObject FriendBackground;

    private PVPEvent _evt;

    public void InitWithEvent(BasicLeaderboardModel model, PVPEvent evt)
    {
        _evt = evt;

        base.Init(model);
    }

    protected override void setLocal()
    {
        base.setLocal();

        setBackground();
    }

    public override void SetRank()
    {
        base.SetRank();

        SetPlacements();
        SetRewards();
    }

    private void setBackground()
    {
        if (LocalBackground != null && FriendBackground != null)
        {
            LocalBackground.SetActive(IsLocal);
            FriendBackground.SetActive(!IsLocal);
        }
    }

    public void SetPlacements()
    {
        // Placement icons are only switched when all three are assigned.
        if (FirstPlaceIcon != null && SecondPlaceIcon != null && ThirdPlaceIcon != null)
        {
            FirstPlaceIcon.SetActive(Rank == 1);
            SecondPlaceIcon.SetActive(Rank == 2);
            ThirdPlaceIcon.SetActive(Rank == 3);
        }
    }

    public void SetRewards()
    {
        if (FirstPlaceRewardIcon != null)
        {
            FirstPlaceRewardIcon.SetActive(Rank == 1);
        }

        if (SecondPlaceRewardIcon != null)
        {
            SecondPlaceRewardIcon.SetActive(Rank == 2);
        }

        if (ThirdPlaceRewardIcon != null)
        {
            ThirdPlaceRewardIcon.SetActive(Rank == 3);
        }

        if (ParticipationPlaceRewardIcon != null)
        {
            if (_evt != null && _evt.PVPRewards != null)
            {
                // The participation icon shows for ranks 4 up to the number of event rewards; with
                // 10 rewards that is ranks 4 through 10. Without an event or a rewards list, the
                // icon keeps its current state.
                ParticipationPlaceRewardIcon.SetActive(Rank > 3 && Rank <= _evt.PVPRewards.Count);
            }
        }
    }
}
