/*
 * Controls a clan info popup that shows either one clan member's details or a whole clan's
 * details, with animations, report and kick confirmations, and a settings panel. One instance is
 * exposed statically and is set in Awake. When the shown clan is the player's own clan, the
 * controller subscribes to the clan service's update event so the view tracks roster changes, and
 * closing unsubscribes. If clans are disabled, the settings and clan views are closed. The player
 * and clan panels are switched by activating one controller's object and deactivating the other,
 * then playing the matching animator state.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ClanInfoController : MonoBehaviour
{
    public Animator MainAnimator;  
    [Header("Player Info")]
    public ClanPlayerModel MyPlayerModel;
    public ClanInfoPlayer PlayerPackController;
    private List<ClanRank> _changeRoleIndexer;
    
    [Header("Clan Info")]
    public ClanModel MyClanModel;
    public ClanInfoPack PackController;
    
    [Header("Clan Settings")]
    public ClanSettingsController SettingsPanel;

    /// <summary>
    /// Static access point assigned in Awake, so the last instance to wake is the one exposed.
    /// </summary>
    public static ClanInfoController instance { get; private set; }
    /// <summary>
    /// Animator state names played by Animate, plus the bool parameter that records whether the
    /// clan view is showing.
    /// </summary>
    private string _animClanShow = "ClanInfoShow";
    private string _animClanHide = "ClanInfoHide";
    private string _animPlayerShow = "ShowPlayer";
    private string _animPlayerHide = "HidePlayer";
    private string _animBoolClanShowing = "ClanShowing";
    
    private void Awake()
    {
        instance = this;
    }
    
    void OnEnable()
    {
        WorldEventManager.RegisterForEvent(WorldEventType.CLANS_DISABLED, onClansDisabled);
    }

    void OnDisable()
    {
        WorldEventManager.UnRegisterForEvent(WorldEventType.CLANS_DISABLED, onClansDisabled);
    }
    
    /// Show Info of player id from your clan's roster
    public void ShowPlayerInfo(string playerID)
    {
        ClanPlayerModel clanPlayer = null;
        ClanModel clan = ServiceManager.ClanService.MyClan;

        if (playerID == ServiceManager.ClanService.MyClanPlayer.UniqueID)
        {
            clanPlayer = ServiceManager.ClanService.MyClanPlayer;
        }
        else if (clan != null && clan.ClanPlayers.ContainsKey(playerID))
        {
            clanPlayer = clan.ClanPlayers[playerID];
        }

        ShowPlayerInfo(clanPlayer, clan);
    }
    
    /// Show Info for clan that could be foreign or from your own clan
    public void ShowPlayerInfo(ClanPlayerModel player, ClanModel clan)
    {
        MyPlayerModel = player;
        if (MyPlayerModel != null)
        {
            SoundManager.PlaySFX("popup_open");
            
            ClanModel myClan = ServiceManager.ClanService.MyClan;
            if (myClan != null && MyClanModel != null && myClan.UniqueID == MyClanModel.UniqueID)
            {
                ServiceManager.ClanService.MyClanUpdatedEvent.Register(handleClanUpdate);
            }
            
            if (PlayerPackController != null && PackController != null)
            {
                PlayerPackController.InitInfo(MyPlayerModel, clan);

                PlayerPackController.gameObject.SetActive(true);
                PackController.gameObject.SetActive(false);
            }

            Animate(true);
        }
        else
        {
            Log.Warning(this, "Player Info could not be retrieved.");
        }
    }

    /// <summary>
    /// Hides the find-clan panel first. CloseInfo with playerPanel false shows it again.
    /// </summary>
    public void ShowClanInfo(ClanModel clan)
    {
        if (FindClanController.instance != null)
        {
            FindClanController.instance.ShowPanel(false);
        }
        MyClanModel = clan;

        if (MyClanModel != null)
        {
            SoundManager.PlaySFX("popup_open");
            bool isMyClan = false;
            
            ClanModel myClan = ServiceManager.ClanService.MyClan;
            if (myClan != null && MyClanModel != null && myClan.UniqueID == MyClanModel.UniqueID)
            {
                isMyClan = true;
                ServiceManager.ClanService.MyClanUpdatedEvent.Register(handleClanUpdate);
            }
            
            if (PlayerPackController != null && PackController != null)
            {
                PackController.InitInfo(MyClanModel, isMyClan);
                
                PlayerPackController.gameObject.SetActive(false);
                PackController.gameObject.SetActive(true);
            }

            Animate(false);
        }
        else
        {
            Log.Warning(this, "Clan info could not be retrieved.");
        }
    }

    /// <summary>
    /// Unsubscribes when the player has no clan, or when the shown clan is the same object as
    /// MyClan. This check compares by reference.
    /// </summary>
    public void CloseInfo(bool playerPanel)
    {
        
        if ((ServiceManager.ClanService.MyClan == null)
            || (MyClanModel == ServiceManager.ClanService.MyClan))
        {
            ServiceManager.ClanService.MyClanUpdatedEvent.UnRegister(handleClanUpdate);
        }
        
        SoundManager.PlaySFX("popup_close");
        
        Animate(playerPanel, false);

        if (FindClanController.instance != null && !playerPanel)
        {
            FindClanController.instance.ShowPanel(true);
        }
    }

    /// <summary>
    /// Shows a warning with kick and cancel buttons and passes KickPackMember as its callback.
    /// </summary>
    public void KickPressed()
    {
        if (MyPlayerModel != null)
        {
            string playerName = ServiceManager.PlayerDisplayDataTracker.GetDisplayName(MyPlayerModel.UniqueID);
            MenuManager.ShowWarning(
                Localizer.Key("warning"), 
                Localizer.Key("kick_desc", "<color=#0D4142FF>" + playerName + "</color>"),
                WarningController.ButtonCategories.KickCancel, KickPackMember);
        }
    }
    
    /// <summary>
    /// The player flag chooses whether the warning names the shown player or the shown clan, and
    /// which report callback it gets.
    /// </summary>
    public void ReportButtonPressed(bool player)
    {
        if (player)
        {
            if (MyPlayerModel != null)
            {
                string playerName = ServiceManager.PlayerDisplayDataTracker.GetDisplayName(MyPlayerModel.UniqueID);
                MenuManager.ShowWarning(
                    Localizer.Key("warning"), 
                    Localizer.Key("report_desc", "<color=#0D4142FF>" + playerName + "</color>"),
                    WarningController.ButtonCategories.ReportCancel, 
                    SendPlayerReport);
            }

        }
        else
        {
            if (MyClanModel != null)
            {
                MenuManager.ShowWarning(
                    Localizer.Key("warning"), 
                    Localizer.Key("report_desc", "<color=#0D4142FF>" + MyClanModel.ClanName + "</color>"),
                    WarningController.ButtonCategories.ReportCancel,
                    SendClanReport);
            }
        }
        
    }

    public void CloseClanSettings()
    {
        if (SettingsPanel != null)
        {
            SettingsPanel.gameObject.SetActive(false);
        }
        Animate(false);
    }

    /// <summary>
    /// Only writes to the log; no request is sent from here.
    /// </summary>
    private void SendPlayerReport()
    {
        string reportedName = ServiceManager.PlayerDisplayDataTracker.GetDisplayName(MyPlayerModel.UniqueID);
        if (reportedName != null)
        {
            Log.Info(this, reportedName + " was reported...");
        }
    }
    
    private void SendClanReport()
    {
        if (MyClanModel != null)
        {
            Log.Info(this, MyClanModel.ClanName + " was reported...");
        }
    }

    private void KickPackMember()
    {
        if (MyPlayerModel != null)
        {
            ServiceManager.ClanService.KickPlayer(MyPlayerModel.UniqueID, ChangePlayersCallback);
        }
    }
    
    /// <summary>
    /// Only failures are handled. The message depends on whether the device reports a network
    /// connection, and a missing DeviceManager counts as offline.
    /// </summary>
    private void ChangePlayersCallback(ClanPlayerResult result)
    {
        if (result.error != null)
        {
            if (DeviceManager.instance == null || !DeviceManager.instance.IsConnectedToNetwork)
            {
                MenuManager.ShowWarning(Localizer.Key("warning"), Localizer.Key("popup_no_connection_desc"));
            }
            else
            {
                MenuManager.ShowWarning(Localizer.Key("warning"), Localizer.Key("clan_warning_connection"));
            }
        }
    }
    
    /// <summary>
    /// The player view plays its show or hide state directly. The clan view also sets the
    /// ClanShowing bool before playing, so the animator parameter matches the shown state.
    /// </summary>
    private void Animate(bool playerPanel, bool inToView = true)
    {
        if (MainAnimator != null)
        {
            if (playerPanel)
            {
                if (inToView)
                {
                    MainAnimator.Play(_animPlayerShow);
                }
                else
                {
                    MainAnimator.Play(_animPlayerHide);
                }
            }
            else
            {
                if (inToView)
                {
                    MainAnimator.SetBool(_animBoolClanShowing, true);
                    MainAnimator.Play(_animClanShow);
                }
                else
                {
                    MainAnimator.SetBool(_animBoolClanShowing, false);
                    MainAnimator.Play(_animClanHide);
                }
                    
            }
        }
    }

    /// <summary>
    /// Handler for MyClanUpdatedEvent, ignored while the component is disabled. A lost clan closes
    /// the clan view, and a shown player who left the roster closes the player view. Otherwise the
    /// player and clan views are refreshed from the new model.
    /// </summary>
    private void handleClanUpdate()
    {
        if (enabled)
        {
            ClanModel myClan = ServiceManager.ClanService.MyClan;
            if (myClan == null)
            {
                CloseInfo(false);
            }
            else
            {
                MyClanModel = ServiceManager.ClanService.MyClan;

                if (MyPlayerModel != null)
                {
                    if (MyClanModel.ClanPlayers.ContainsKey(MyPlayerModel.UniqueID))
                    {
                        MyPlayerModel = MyClanModel.ClanPlayers[MyPlayerModel.UniqueID];
                        PlayerPackController.UpdateInfo(MyPlayerModel);
                    }
                    else
                    {
                        CloseInfo(true);
                    }
                }

                if (PackController != null)
                {
                    PackController.UpdateInfo(MyClanModel);
                }
            }
        }
    }

    /// <summary>
    /// Settings are closed before the clan view so both panels go away. CloseClanSettings plays the
    /// clan show animation before CloseInfo hides it.
    /// </summary>
    private void onClansDisabled(object param)
    {
        if (SettingsPanel.gameObject.activeSelf)
        {
            CloseClanSettings();
        }
        CloseInfo(false);
    }
}
