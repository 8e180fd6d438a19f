/*
 * Fills a player info card from a ClanPlayerModel and an optional ClanModel, and lets a viewer
 * with player-management permission change that player's rank. InitInfo or UpdateInfo stores the
 * models and calls LoadInfo, which hides the role panel, writes each assigned label and decides
 * whether the leader options show. ChangeRolePressed builds the dropdown together with a parallel
 * list of ranks. ChangeRoleSubmitted asks for confirmation, then ChangeMemberRole maps the
 * selected index back to a rank and asks the clan service to promote or demote, and
 * ChangeRoleCallback reports the outcome. The cached display name is shared by the confirmation
 * and success messages.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Linq;

// This class controls the deck card used both in player team info and leaderboard info menus
public class ClanInfoPlayer : MonoBehaviour
{
    // Labels to hold team information
    public NameFieldDetection PlayerNameLabel;
    public NameFieldDetection PlayerClanLabel;
    public Image              PlayerBadgeIcon;
    public Text               PlayerLocationLabel;
    public AnimalIcon         PlayerAnimal;
    public Text               CurrentLevelLabel;
    public Text               LastOnlineLabel;
    public Text               PlayerClanRankLabel;

    //For leaders
    public GameObject LeaderOptionsPanel;
    public GameObject ChangeRolePanel;
    public Dropdown   ChangeRoleDropdown;

    private ClanModel  _clanModel;
    private ClanPlayerModel _playerModel;

    //Since we're displaying a string change in the window, identify change that way
    private List<ClanRank> _changeRoleIndexer;
    /// <summary>
    /// Display name cached by LoadInfo for the role-change messages; it is refreshed only when
    /// PlayerNameLabel is assigned.
    /// </summary>
    private string _playerName;

    // Store the data from the server and then call load info to display information
    public void InitInfo(ClanPlayerModel myPlayerModel, ClanModel myClanModel)
    {
        _playerModel = myPlayerModel;
        _clanModel = myClanModel;
        LoadInfo();
    }

    /// <summary>
    /// Keeps the current clan model. A null player skips LoadInfo, so the card keeps its previous
    /// contents, while InitInfo calls LoadInfo without this check.
    /// </summary>
    public void UpdateInfo(ClanPlayerModel newPlayerModel)
    {
        _playerModel = newPlayerModel;
        if (_playerModel != null)
        {
            LoadInfo();
        }
    }

    public void LoadInfo()
    {
        //Close this because it may have been left open
        if (ChangeRolePanel != null)
        {
            ChangeRolePanel.SetActive(false);
        }

        // Check to make sure we are not missing stuff
        if (PlayerNameLabel != null)
        {
            // Chained assignment: the same display name goes to the label and to _playerName.
            PlayerNameLabel.Label.text = _playerName = ServiceManager.PlayerDisplayDataTracker.GetDisplayName(_playerModel.UniqueID);
            PlayerNameLabel.TextUpdated();
        }
        if(_clanModel != null)
        {
            if (PlayerClanLabel != null)
            {
                PlayerClanLabel.Label.text = _clanModel.ClanName;
                PlayerClanLabel.TextUpdated();
            }
            if(PlayerClanRankLabel != null)
            {
                // Rank is nullable; when it is null the rank label keeps whatever text it had
                // before.
                if (_playerModel.Rank != null)
                {
                    PlayerClanRankLabel.text = _playerModel.Rank.Value.GetLocalizedString();
                }
            }
        }
        else
        {
            // Without a clan model the clan name and rank are blanked, but the badge below is left
            // unchanged.
            if (PlayerClanLabel != null)
            {
                PlayerClanLabel.Label.text = String.Empty;
            }
            if (PlayerClanRankLabel != null)
            {
                PlayerClanRankLabel.text = String.Empty;
            }
        }
        if (PlayerBadgeIcon != null)
        {
            if(_clanModel != null)
            {
                Sprite spr = ClanUtils.LoadBadge(_clanModel.Badge);
                // A badge that fails to load leaves the previous sprite in place.
                if (spr != null)
                {
                    PlayerBadgeIcon.sprite = spr;
                }
            }
        }
        if (PlayerLocationLabel != null)
        {
            PlayerLocationLabel.text = _playerModel.Location;
        }
        // The animal icon is only initialized when the display data tracker already holds this
        // player, otherwise it keeps its last state.
        if (PlayerAnimal != null && _playerModel != null && ServiceManager.PlayerDisplayDataTracker.Players.ContainsKey(_playerModel.UniqueID))
        {
            PlayerAnimal.Init(ServiceManager.PlayerDisplayDataTracker.Players[_playerModel.UniqueID], false);
        }
        if (CurrentLevelLabel != null)
        {
            CurrentLevelLabel.text = _playerModel.MaxLevel.ToString();
        }

        //Leader options panel
        if(LeaderOptionsPanel != null)
        {
            bool showLeaderPanel = false;
            // Shown only when the viewer has a clan player record, belongs to the same clan ID as
            // the shown player and has CanManagePlayers.
            if (ServiceManager.ClanService.MyClanPlayer != null && !String.IsNullOrEmpty(_playerModel.ClanID) &&
                _playerModel.ClanID.Equals(ServiceManager.ClanService.MyClanPlayer.ClanID) &&
                ServiceManager.ClanService.MyClanPlayer.CanManagePlayers) //has permission to manage the other player
            {
                showLeaderPanel = true;
            }

            LeaderOptionsPanel.SetActive(showLeaderPanel);
        }
    }

    public void ChangeRolePressed()
    {
        //Have to use a dropdown because dropdown options don't support vertical layout 
        if(ChangeRoleDropdown != null && _playerModel != null)
        {
            // Cleared first so repeated presses don't stack duplicate options.
            ChangeRoleDropdown.options.Clear();

            List<string> listOptions = new List<string>();

            Array ranks = System.Enum.GetValues(typeof(ClanRank));
            // Filled in step with listOptions, so dropdown index i names the rank at
            // _changeRoleIndexer[i].
            _changeRoleIndexer = new List<ClanRank>();

            //Prioritize by lowest privilege so the ordering of the entries is from lowest to highest, determine which options are available
            if(ranks != null && ServiceManager.ClanService.MyClanPlayer != null)
            {
                // Enum.GetValues returns values sorted by their underlying number, so options
                // appear in ascending numeric order. Example: with ranks valued 0 to 3, a viewer
                // at 1 and a target at 3 get options for 1 and 2.
                for(int i=0; i<ranks.Length; i++)
                {
                    ClanRank newRank = (ClanRank)ranks.GetValue(i);
                    if (newRank != _playerModel.Rank)
                    {
                        // Ranks numerically below the viewer's own are left out, and a viewer with
                        // no rank gets no options.
                        if (ServiceManager.ClanService.MyClanPlayer.Rank != null && newRank >= ServiceManager.ClanService.MyClanPlayer.Rank)
                        {
                            listOptions.Add(newRank.GetLocalizedString());
                            _changeRoleIndexer.Add(newRank);
                        }
                    }
                }
            }

            ChangeRoleDropdown.AddOptions(listOptions);
        }
        //Display change role window
        if (ChangeRolePanel != null)
        {
            // The panel opens even when no options could be built.
            ChangeRolePanel.SetActive(true);
        }
    }

    //Submit the change, but show a warning first
    public void ChangeRoleSubmitted()
    {
        if (ChangeRoleDropdown != null)
        {
            // captionText holds the currently selected option. The name and role are wrapped in
            // rich-text color tags, and ChangeMemberRole runs only when the player confirms.
            MenuManager.ShowWarning(Localizer.Key("warning"), Localizer.Key("clan_change_role_desc", "<color=#0D4142FF>"+_playerName+"</color>", "<color=#0D4142FF>" + ChangeRoleDropdown.captionText.text + "</color>"), WarningController.ButtonCategories.ConfirmCancel, ChangeMemberRole, null);
        }
    }

    private void ChangeMemberRole()
    {
        if(_playerModel != null)
        {
            if(ChangeRolePanel != null)
            {
                ChangeRolePanel.SetActive(false);
            }

            if(ChangeRoleDropdown != null)
            {
                bool promote = true;
                // The bounds check covers an empty dropdown or a selection that no longer matches
                // the indexer.
                if(_changeRoleIndexer != null && _changeRoleIndexer.Count > ChangeRoleDropdown.value)
                {
                    ClanRank newRank = _changeRoleIndexer[ChangeRoleDropdown.value];
                    // A numerically smaller rank counts as a promotion. Example: current 3 to new
                    // 1 promotes, while current 1 to new 2 demotes.
                    promote = _playerModel.Rank.Value > newRank;
                    // The closure captures newRank so the callback can show the new rank without
                    // reading the dropdown again.
                    Action<ClanPlayerResult> OnServiceResponseCallback = delegate (ClanPlayerResult r)
                    {
                        ChangeRoleCallback(r, newRank);
                    };
                    if (promote)
                    {
                        ServiceManager.ClanService.PromotePlayer(_playerModel.UniqueID, newRank, OnServiceResponseCallback);
                    }
                    else
                    {
                        ServiceManager.ClanService.DemotePlayer(_playerModel.UniqueID, newRank, OnServiceResponseCallback);
                    }
                }
            }
        }
    }
    private void ChangeRoleCallback(ClanPlayerResult result, ClanRank rank)
    {
        // On success only the label is changed; _playerModel.Rank is not updated here.
        if (result.error == null)
        {
            if (PlayerClanRankLabel != null)
            {
                PlayerClanRankLabel.text = rank.GetLocalizedString();
            }

            MenuManager.ShowWarning(Localizer.Key("nice_job"), Localizer.Key("clan_player_role_changed", string.Format("<color=#{0}>{1}</color>", "0D4142FF", _playerName)));
        }
        else if (DeviceManager.instance == null || !DeviceManager.instance.IsConnectedToNetwork)
        {
            //Not connected to the internet
            MenuManager.ShowWarning(Localizer.Key("warning"), Localizer.Key("popup_no_connection_desc"));
        }
        else
        {
            //Some catch-all, shouldn't really happen
            MenuManager.ShowWarning(Localizer.Key("warning"), Localizer.Key("clan_warning_connection"));
        }
    }
}
