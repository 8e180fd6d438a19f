/*
 * Adds a local-or-friend background and top-three placement icons to a leaderboard row, updated
 * after the base class sets locality or rank.
 */
using UnityEngine;

public class VerticalLeaderboardItem : BasicLeaderboardItem
{
    [Header("Placement Icons")] public GameObject FirstPlaceIcon;
    public GameObject SecondPlaceIcon;
    public GameObject ThirdPlaceIcon;

    [Header("Backgrounds")] public GameObject LocalBackground;
    public GameObject FriendBackground;

    protected override void setLocal()
    {
        base.setLocal();

        setBackground();
    }

    public override void SetRank()
    {
        base.SetRank();

        setPlacements();
    }

    private void setBackground()
    {
        // If either background is unassigned, neither one is toggled.
        if (LocalBackground != null && FriendBackground != null)
        {
            LocalBackground.SetActive(IsLocal);
            FriendBackground.SetActive(!IsLocal);
        }
    }

    private void setPlacements()
    {
        // Needs all three icons; Rank 2 shows only the second, and any rank above 3 hides all
        // three.
        if (FirstPlaceIcon != null && SecondPlaceIcon != null && ThirdPlaceIcon != null)
        {
            FirstPlaceIcon.SetActive(Rank == 1);
            SecondPlaceIcon.SetActive(Rank == 2);
            ThirdPlaceIcon.SetActive(Rank == 3);
        }
    }
}
