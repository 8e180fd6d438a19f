using UnityEngine;
using UnityEngine.UI;
using System;
using System.Linq;

// The Clan list element instantiated in the Play Inbox
public class ClanListElement : MonoBehaviour
{
    //Need reference to server data so we don't need to hold it all within the element
    public ClanModel MyClanModel;

    // Labels to hold team information
    public NameFieldDetection NameLabel;
    public Text AvgLevelLabel;
    public Text MemberAmountLabel;
    public Image ClanBadge;

    // Store the data from the server and then call load info to display information
    public void Init(ClanModel model)
    {
        MyClanModel = model;

        // Check to make sure we are not missing stuff
        if (NameLabel != null)
        {
            NameLabel.Label.text = MyClanModel.ClanName;
            NameLabel.TextUpdated();
        }
        if (ClanBadge != null)
        {
            Sprite spr = ClanUtils.LoadBadge(MyClanModel.Badge);
            if (spr != null)
            {
                ClanBadge.sprite = spr;
            }
        }
        if(AvgLevelLabel != null)
        {
            // Math.Round sends halves to the even number by default, so 12.5 shows as 12 and 13.5
            // as 14.
            AvgLevelLabel.text = Localizer.Key("clan_player_average") + ": " + Math.Round(MyClanModel.AverageLevel);
        }
        if(MemberAmountLabel != null)
        {
            // With 12 members and ClanMaxMembers at 30, this shows "12 / 30".
            MemberAmountLabel.text = MyClanModel.ClanPlayers.Count +" / "+ GameConfig.instance.ClanMaxMembers;
        }
    }

    public void ClanPressed()
    {
        if (ClanInfoController.instance != null && MyClanModel != null)
        {
            //Players must be fetched from server
            //Cache player data
            string[] playerIDs = new string[MyClanModel.ClanPlayers.Count];
            // Every member ID is fetched before the team card opens, so names and icons are ready
            // when it builds.
            int playerCounter = 0;
            foreach (string key in MyClanModel.ClanPlayers.Keys)
            {
                if (playerCounter < playerIDs.Length)
                {
                    playerIDs[playerCounter] = key;
                    playerCounter++;
                }
            }
            //Get the player data from the server before load
            ServiceManager.PlayerDisplayDataTracker.Fetch(playerIDs, delegate
            {
                // MyClanModel is read when the fetch completes, not when the button was pressed.
                ClanInfoController.instance.ShowClanInfo(MyClanModel);
            });
        }
    }
}
