using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Linq;

// This class controls the instantiated card when we find out the clan we are is inside/owned by a pack or if we are just looking at a pack
public class ClanInfoPack : MonoBehaviour
{
    // Labels to hold team information
    public NameFieldDetection ClanNameLabel;
    public Image              ClanBadgeIcon;
    public Text               ClanLocationLabel;
    public NameFieldDetection MottoLabel;
    public Text               MemberAmountLabel;
    public Text               AverageLevelLabel;
    public Text               VisibilityLabel;

    public GameObject      LBEntryPrefab;
    public RectTransform   LBScrollView;

    public GameObject InClanView;
    public GameObject OutClanView;

    public GameObject ClanSettingsButton;

    private ClanModel _clanModel;
    private bool      _inThisClan = false;

    private float _lbEntrySize    = 45; //Entry size for sizing the LB scrollview
    private float _lbEntrySpacing = 5;  //Entry size for sizing the LB scrollview

    // Store the data from the server and then call load info to display information
    public void InitInfo(ClanModel myClanModel, bool inThisClan)
    {
        // _inThisClan is set only here. UpdateInfo keeps whatever value the last InitInfo gave.
        _clanModel = myClanModel;
        _inThisClan = inThisClan;

        // A null model is still stored, but the card keeps showing its previous content.
        if (_clanModel != null)
        {
            //Load info on the controller
            LoadInfo();
            LoadClanLeaderboard();
        }
    }

    /// <summary>
    /// Swaps the model only. The in/out views and the settings button still follow the membership
    /// flag from InitInfo.
    /// </summary>
    public void UpdateInfo(ClanModel newClanModel)
    {
        _clanModel = newClanModel;
        if(_clanModel != null)
        {
            LoadInfo();
            LoadClanLeaderboard();
        }
    }

    public void LoadInfo()
    {
        // Check to make sure we are not missing stuff
        if (ClanNameLabel != null)
        {
            ClanNameLabel.Label.text = _clanModel.ClanName;
            ClanNameLabel.TextUpdated();
        }
        if (ClanBadgeIcon != null)
        {
            // If no sprite loads for the badge, the icon keeps its previous sprite.
            Sprite spr = ClanUtils.LoadBadge(_clanModel.Badge);
            if(spr != null)
            {
                ClanBadgeIcon.sprite = spr;
            }
        }
        if (MottoLabel != null)
        {
            MottoLabel.Label.text = _clanModel.Motto;
            MottoLabel.TextUpdated();
        }
        if (MemberAmountLabel != null)
        {
            MemberAmountLabel.text = _clanModel.ClanPlayers.Count.ToString();
        }
        // Mathf.Round sends halves to the even number, so 12.5 shows as 12 and 13.5 as 14.
        if (AverageLevelLabel != null)
        {
            //Round to nearest whole number so we don't get awkward XX.XX numbers displayed to the player
            AverageLevelLabel.text = Mathf.Round(_clanModel.AverageLevel).ToString();
        }
        if (VisibilityLabel != null)
        {
            VisibilityLabel.text = _clanModel.JoinPermissions.GetLocalizedString();
        }
        if (ClanLocationLabel != null)
        {
            ClanLocationLabel.text = _clanModel.Region.GetLocalizedString();
        }
        if (ClanSettingsButton != null && _inThisClan)
        {
            // Shown only when the player's own clan record exists and has CanManageClan.
            ClanSettingsButton.SetActive(ServiceManager.ClanService.MyClanPlayer != null && ServiceManager.ClanService.MyClanPlayer.CanManageClan);
        }
        //Clan Button visibility
        if (InClanView != null)
        {
            InClanView.SetActive(_inThisClan);
        }
        if (OutClanView != null)
        {
            OutClanView.SetActive(!_inThisClan);
        }

        // Only play pack tutorial for private team when we aren't in the team
        if (!_inThisClan && _clanModel.JoinPermissions == ClanJoinPermission.Protected && !PlayerState.IsTutorialCompleted("PackTutorialPrivate") && TutorialManager.instance != null)
        {
            // Marked completed as soon as it starts, so the private-team tutorial plays at most
            // once: on the first protected team viewed from outside.
            TutorialManager.instance.PlayTutorial("PackTutorialPrivate", false, true);
            PlayerState.TutorialCompleted("PackTutorialPrivate", true);
        }
    }

    public void LoadClanLeaderboard()
    {
        //Delete old entries
        foreach(Transform child in LBScrollView.transform)
        {
            // Destroy is deferred to the end of the frame, so removing children while walking the
            // transform does not disturb the loop.
            Destroy(child.gameObject);
        }
        if (LBEntryPrefab != null && LBScrollView != null )
        {
            // entryCount drives the height set after the loop: entry height and spacing per entry,
            // plus one unit per gap. With 4 entries that is 45*4 + 3 + 5*4 = 203.
            int entryCount = 0;

            //Create a sorted list list of leaderboard entries
            List<ClanPlayerModel> sortedList = _clanModel.ClanPlayers.Values.ToList();
            // Highest MaxLevel comes first. List.Sort is not stable, so members with equal levels
            // may come out in either order, and they still get distinct places.
            sortedList.Sort((x, y) => y.MaxLevel - x.MaxLevel);

            for (int i=0; i<sortedList.Count; i++)
            {
                GameObject newEntry = GameObject.Instantiate(LBEntryPrefab);
                if(newEntry != null)
                {
                    // Counts only entries that were actually created.
                    entryCount++;
                    newEntry.transform.SetParent(LBScrollView.transform);
                    Util.ResetTransformLocal(newEntry);
                    ClanLeaderboardElement element = newEntry.GetComponent<ClanLeaderboardElement>();
                    if (element != null)
                    {
                        // Places are 1-based: the first sorted member is place 1.
                        element.InitPlayerElement(i+1, sortedList[i]);
                    }
                }
            }

            //Size scroll view for total entries
            LBScrollView.sizeDelta = new Vector2(LBScrollView.sizeDelta.x, (_lbEntrySize * entryCount + (entryCount-1) + _lbEntrySpacing * entryCount)); //  Take into account spacing (smallest number * amount + spacing height * amount)
        }
    }

    // Button Callbacks
    public void LeaveButtonPressed()
    {
        if (_clanModel == null)
        {
            return;
        }

        // Play functionality and show a warning to make sure this is intended
        ClanInfoController.instance.CloseInfo(false);
        // The card is already closed by now. The leave request is sent only if the player
        // confirms, through LeaveClan.
        MenuManager.ShowWarning(Localizer.Key("warning"), Localizer.Key("clan_leave_desc"), WarningController.ButtonCategories.ConfirmCancel, LeaveClan, null);
    }

    //The button on the card for leaders to display the settings menu
    public void SettingsButtonPressed()
    {
        //Fail safes
        if (!ServiceManager.ClanService.MyClanPlayer.CanManageClan || _clanModel == null || ClanInfoController.instance == null || ClanInfoController.instance.SettingsPanel == null)
        {
            return;
        }

        //Open clan settings
        ClanInfoController.instance.SettingsPanel.gameObject.SetActive(true);
    }

    //Leaving functionality
    private void LeaveClan()
    {
        if (_clanModel == null)
        {
            return;
        }
        //Have leaders wait due to needing to promote elsewhere
        ClanPlayerModel thisPlayer = ServiceManager.ClanService.MyClanPlayer;
        // A leader gets an Okay notice instead, and no leave request is sent.
        if (thisPlayer != null && thisPlayer.Rank == ClanRank.Leader)
        {
            MenuManager.PushMenuState(new ActionWarningMenu("warning", "clan_warning_leader_leaving", WarningController.ButtonCategories.Okay, null, null), false);
            return;
        }
        ServiceManager.ClanService.Leave(LeaveCallback);
    }

    private void LeaveCallback(ClanPlayerResult result)
    {
        if (ClanInfoController.instance != null)
        {
            // Chat history is cleared only on success, and only while the info controller still
            // exists.
            if (result.error == null)
            {
                //Callbacks get left as behind when you leave a clan, so now you should be safe to clear the chat history
                ServiceManager.ChatService.History.Clear();
            }
        }
    }

    public void RequestJoinPressed()
    {
        if (_clanModel == null)
        {
            return;
        }
        ServiceManager.ClanService.Join(_clanModel, JoinResult);
    }

    /// <summary>
    /// Errors show nothing here. The joined popup appears only on success, and only when the info
    /// controller, status menu and social panel all exist.
    /// </summary>
    private void JoinResult(ClanPlayerResult result)
    {
        // Transition to the StatusMenu so that whether your update or join/create is successful, you are taken back here
        if (ClanInfoController.instance != null && StatusMenu.instance != null && StatusMenu.instance.SocialPanel != null)
        {
            // Check if there was an error
            if (result.error == null)
            {
                // Show pack joined notification message while transitioning but not animating it
                GameObject obj = MenuManager.PushMenu("PackJoinedPopup", true);
                if (obj != null)
                {
                    obj.GetComponent<PackJoinedMenuController>().Init(_clanModel.ClanName);
                }
            }
        }
    }
}
