/*
 * Drives a social side panel with tabbed sub-panels (messages, map, invite, events, clan or
 * no-clan, chat, settings) and a strip of buttons that slides in on the world map. Every button
 * handler follows one pattern: pressing the tab that is already open closes the panel, and
 * pressing any other tab calls TabChanged to hide every sub-panel and icon, activates the chosen
 * one, then calls AnimateMainPanel(true). _currentTab is the shared state, and None means the main
 * panel is closed. Closing resets it and schedules TabChanged half a second later, so the
 * sub-panels disappear only after the hide animation. Service events registered in OnEnable keep
 * the mail badge current and can switch tabs while the panel is open.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class SocialPanelController : MonoBehaviour
{

    /// <summary>
    /// None marks the main panel as closed; each handler compares against _currentTab to choose
    /// between closing and switching.
    /// </summary>
    public enum SocialPanelTabs { Messages, Map, Invite, Events, Clan, NoClan, None, Settings, Chat }
   
	public Animator PanelAnimator;
	public GameObject MainPanel;
	public GameObject TopLevelBackButton;
	public Text TitleText;
	public RectTransform BackerImage;
	public RectTransform SocialPanel;
	public GameObject ClanButton;
	public GameObject ChatButton;
	public GameObject MessageButton;
	public GameObject SettingsButton;
	public GameObject GemIdleFX;
	   
    /// <summary>
    /// Set only after the target sub-panel is found, so a press whose panel is unassigned leaves
    /// every panel hidden and keeps the previous value.
    /// </summary>
    private SocialPanelTabs _currentTab = SocialPanelTabs.None;
    	
	[Header("Messages Tab")]
	public GameObject MessagesPanel;
	public NotificationIcon MessageNotification;
	public GameObject MessageIcon;
	
	[Header("Map Tab")]
	public GameObject MapPanel;
	
	[Header("Invite Tab")]
	public GameObject InvitePanel;
	
	[Header("Settings Tab")]
	public GameObject SettingsPanel;
	public GameObject SettingIcon;

	[Header("Event Tab")]
	public GameObject EventPanel;

	[Header("Chat Tab")]
	public GameObject ChatPanel;
	public GameObject ChatIcon;

    [Header("Clan Tab")]
	public GameObject ClanPanel;
	public GameObject ClanIcon;
		
	[Header("No Clan Tab")]
	public GameObject NoClanPanel;	
	public GameObject NoClanIntroPanel;
	public GameObject LevelReqPanel;
    public GameObject ClansUnavailable;

	[Header("Clan Locked Tab")]
	public GameObject ClanLockedPanel;
	
	/// <summary>
	/// Animator bool parameter names; the clan bool is cleared on every open and the settings bool
	/// on every close.
	/// </summary>
	private string _animClanBool = "ClanShowing";
	private string _animSettingsBool = "SettingsShowing";

    private void Start() {
        _currentTab = SocialPanelTabs.None;        
        CheckSocialObjects();
                       
        // Turn off if we are not ready to show social
        if (PlayerState.MaxLevelCompleted < GameConfig.instance.LevelToShowSocial) {
            // With no tab open this plays SocialMapHide, so the strip stays hidden until the
            // player has completed at least LevelToShowSocial levels.
            this.Animate(false);
        }
    }
		
	void OnEnable() {
		// Each Register here has a matching UnRegister in OnDisable; a new subscription needs both
		// so its handler never runs while the panel is disabled.
		ServiceManager.ClanService.MyClanUpdatedEvent.Register(OnClanUpdate);	
		ServiceManager.Mail.MailUpdatedEvent.Register(OnMailUpdated);		
		ServiceManager.SocialService.SocialConnectionUpdatedEvent.Register(OnSocialConnection);	
		WorldEventManager.RegisterForEvent(WorldEventType.CLANS_DISABLED, onClansDisabled);			
        // Count of mail could have changed since last time I saw it
		OnMailUpdated();
	}

	void OnDisable() {
		ServiceManager.ClanService.MyClanUpdatedEvent.UnRegister(OnClanUpdate);	
		ServiceManager.Mail.MailUpdatedEvent.UnRegister(OnMailUpdated);		
		ServiceManager.SocialService.SocialConnectionUpdatedEvent.UnRegister(OnSocialConnection);	
		WorldEventManager.UnRegisterForEvent(WorldEventType.CLANS_DISABLED, onClansDisabled);	
	}

    // Check for social buttons being active or not and where the back panel will be
    void CheckSocialObjects()
    {
        // With clans disabled the strip height drops to 70 and the chat and clan buttons are
        // hidden; with clans enabled it is 140 and they are shown. onClansDisabled runs this again
        // at runtime.
        if (!GameConfig.instance.Mode.ClansEnabled)
        {
            
            // The buttons are toggled only when both are assigned; if either is missing, neither
            // changes.
            if (ChatButton != null && ClanButton != null)
            {
                ChatButton.SetActive(false);
                ClanButton.SetActive(false);
            }

            if (SocialPanel != null)
            {
                SocialPanel.sizeDelta = new Vector2(SocialPanel.sizeDelta.x, 70);
            }			
        }
        else
        {

            if (ChatButton != null && ClanButton != null)
            {
                ChatButton.SetActive(true);
                ClanButton.SetActive(true);
            }

            if (SocialPanel != null)
            {
                SocialPanel.sizeDelta = new Vector2(SocialPanel.sizeDelta.x, 140);
            }
		}            
    }

	void OnSocialConnection() {
        // Lost connection, so remove notifications
		if (!ServiceManager.SocialService.IsSocialConnected) {
			// Re-reads the count from the mail service instead of clearing the badge directly.
			OnMailUpdated ();
		}
	}

	void OnMailUpdated() {
		if (MessageNotification != null) {
            IMailService mailService = ServiceManager.Mail;
            // The badge is set from the service's Count rather than incremented, so repeated calls
            // give the same result.
            MessageNotification.SetNotificationCount(mailService.Count);
		}	
	}	
	
	/// <summary>
	/// Switches to the Settings tab if the open Clan tab no longer has a clan, or on any clan
	/// update while the No Clan tab is open. SettingsPressed checks the HUD state first, so in
	/// other HUD states nothing changes.
	/// </summary>
	void OnClanUpdate  () {
		// Clan player viewed might have left the clan
		// So pop out of panel if yes!!
		if (_currentTab == SocialPanelTabs.Clan && ServiceManager.ClanService.MyClan == null) {
			SettingsPressed();
		}

		if (_currentTab == SocialPanelTabs.NoClan) {
			SettingsPressed();
		}
	}
    
   
    /// <summary>
    /// Animate to view 
    /// </summary>
    /// <param name="inToView">If set to <c>true</c> in to view.</param>
    public void Animate(bool inToView) {				
        // Showing requires MaxLevelCompleted >= LevelToShowSocial. A call to Animate(true) below
        // that level falls through to the last branch and plays the hide clip; for example, with
        // LevelToShowSocial 10 and MaxLevelCompleted 7 the strip hides.
        if (inToView && PlayerState.MaxLevelCompleted >= GameConfig.instance.LevelToShowSocial) {						
			if (PanelAnimator != null) {
                PanelAnimator.Play("SocialMapShow");
			}
			// Always make sure the panel is closed and tab is reset
        } else if (!inToView && _currentTab != SocialPanelTabs.None) {						
			// When hiding with a tab open, only the main panel closes; SocialMapHide does not play
			// in this call.
			AnimateMainPanel(false);
		} else if (PanelAnimator != null) {
            // Passing normalized time 0 on layer 0 restarts the hide clip even if it is already
            // playing.
            PanelAnimator.Play("SocialMapHide", 0, 0f);
		}
	}
    
	/* ------------------------------------------------------------------ */
	//       
	//                SOCIAL TAB PRESSES  
	//       
	/* ------------------------------------------------------------------ */

    /// <summary>
    /// Animates the panel.
    /// </summary>
    /// <param name="inToView">If set to <c>true</c> in to view.</param>
    public void AnimateMainPanel(bool inToView) {
        if (inToView) {            
            // Cancels a TabChanged still pending from a close less than 0.5 s ago, which would
            // otherwise hide the sub-panel that was just activated.
            Util.CancelInvoke(this, TabChanged);
            // The sound, the show animation and the state change run only when the main panel is
            // inactive, so switching tabs while it is open only swaps the sub-panels.
            if (MainPanel != null && !MainPanel.activeInHierarchy && PanelAnimator != null) {
                SoundManager.PlaySFX("popup_open");

                if (GemIdleFX != null) {
                    // The gem effect is shrunk to zero while the panel is open and tweened back to
                    // full size on close.
                    GemIdleFX.transform.localScale = Vector3.zero;
                }

                PanelAnimator.SetBool(_animClanBool, false);
                PanelAnimator.Play("SocialPanelShow");

                GameManager.State = GameState.SOCIALPANEL;               

                if (TopLevelBackButton != null) {
                    TopLevelBackButton.SetActive(false);
                }
            }
            
        } else if (PanelAnimator != null && _currentTab != SocialPanelTabs.None) {			
            SoundManager.PlaySFX("popup_close");
			PanelAnimator.SetBool(_animSettingsBool, false);
			PanelAnimator.Play("SocialPanelHide");

			_currentTab = SocialPanelTabs.None;
            // The delay lets SocialPanelHide play before the sub-panels are deactivated;
            // AnimateMainPanel(true) cancels it if the panel reopens first.
            Util.Invoke(this, TabChanged, 0.5f);
			if (TopLevelBackButton != null) {
				TopLevelBackButton.SetActive(true);
			}

            if (GemIdleFX != null) {
                // Restores the gem to full scale over 0.3 s, starting after 0.25 s; OnDestroy
                // cancels tweens on GemIdleFX.
                LeanTween.scale(GemIdleFX, Vector3.one, 0.3f).setEase(LeanTweenType.easeOutQuad).setDelay(0.25f);
            }

		    GameManager.State = GameState.WORLD;

		    ServiceManager.Analytics.AppPopupClicked("SocialPanel", ClickType.close);
		}
	}
	
	public void MessagesButtonPressed() {
		// Messages, Chat, Clan and Settings respond only when HUDState is ALL or TOP; Map, Invite
		// and Events have no such check.
		if (GameManager.HUDState == HUDState.ALL || GameManager.HUDState == HUDState.TOP) {
            if (_currentTab == SocialPanelTabs.Messages) {
                AnimateMainPanel(false);
            } else {
				// TabChanged also deactivates every icon, so this tab's icon has to be activated
				// after it.
				TabChanged ();
				if (MessagesPanel != null) {
                    _currentTab = SocialPanelTabs.Messages;
                    UpdateTitle(Localizer.Key("social_panel_messages"));
                    if (MessageIcon != null) {
                        MessageIcon.SetActive(true);
				    }
			
				    ServiceManager.Analytics.AppPopupClicked("SocialPanel", "MessagesButton");
                    MessagesPanel.SetActive(true);
                    AnimateMainPanel(true);
				}
			}
		}
	}
	
	public void MapButtonPressed() {
		if (_currentTab == SocialPanelTabs.Map) {
			AnimateMainPanel(false);
		} else {
			TabChanged ();
			if (MapPanel != null) {
				_currentTab = SocialPanelTabs.Map;
				UpdateTitle(Localizer.Key("social_panel_map"));
				MapPanel.SetActive(true);
				AnimateMainPanel(true);
			}
		}
	}
	
	public void InviteFriendsPressed() {
		if (_currentTab == SocialPanelTabs.Invite) {
			AnimateMainPanel(false);
		} else {
			TabChanged ();
			if (InvitePanel != null) {
                _currentTab = SocialPanelTabs.Invite;
                UpdateTitle(Localizer.Key("social_invite"));
				InvitePanel.SetActive(true);
				AnimateMainPanel(true);
			}
		} 
	}

	public void EventsPressed () {
		if(_currentTab == SocialPanelTabs.Events){
			AnimateMainPanel(false);
		} else {
			TabChanged();
			if (EventPanel != null) {
                _currentTab = SocialPanelTabs.Events;
                UpdateTitle(Localizer.Key("social_panel_events"));
				EventPanel.SetActive(true);
				AnimateMainPanel(true);
			}
		}
	}

	public void ChatPressed() {
		if (GameManager.HUDState == HUDState.ALL || GameManager.HUDState == HUDState.TOP) {
            if (_currentTab == SocialPanelTabs.Chat) {
                AnimateMainPanel(false);
            } else {
                TabChanged();

                // With clans enabled, the Chat tab reuses ClanPanel under the clan chat title;
                // otherwise it opens the separate ChatPanel. Both paths set _currentTab to Chat,
                // so a second press closes the panel.
                if (GameConfig.instance.Mode.ClansEnabled)
                {
                    if (ClanPanel != null)
                    {
                        _currentTab = SocialPanelTabs.Chat;
                        UpdateTitle(Localizer.Key("clan_chat"));
                        if (ChatIcon != null)
                        {
                            ChatIcon.SetActive(true);
                        }
                        ClanPanel.SetActive(true);
                        AnimateMainPanel(true);
                    }
                }
                else if (ChatPanel != null)
                {
                    _currentTab = SocialPanelTabs.Chat;
                    UpdateTitle(Localizer.Key("clan_chat"));
                    if (ChatIcon != null)
                    {
                        ChatIcon.SetActive(true);
                    }

                    ChatPanel.SetActive(true);
                    AnimateMainPanel(true);
                }
			}
		}
	}

	public void ClanPressed() {
		if (GameManager.HUDState == HUDState.ALL || GameManager.HUDState == HUDState.TOP) {
			// A player in a clan gets the clan panel after "NoClanMenu" is popped; a player
			// without one is sent to ShowNoClanPanel.
			if (ServiceManager.ClanService.MyClan != null) {
				MenuManager.PopMenu("NoClanMenu", 0.01f);
				if (_currentTab == SocialPanelTabs.Clan) {
				    AnimateMainPanel(false);
			    } else {
                    // The title is hidden for the clan tab and UpdateTitle is not called, so it
                    // stays hidden until another tab's UpdateTitle shows it again.
                    if (TitleText != null) {
                        TitleText.gameObject.SetActive(false);
                    }
                    TabChanged(); 
				    if (ClanPanel != null) {
						_currentTab = SocialPanelTabs.Clan;
						if (ClanIcon != null) {
							ClanIcon.SetActive(true);
						}

						ClanPanel.SetActive(true);
						AnimateMainPanel(true);

                        // The chat tutorial starts only if the player can join clans, has not
                        // completed "ChatTutorial-1", a StatusMenu exists and no tutorial is
                        // running.
                        if (GameManager.CanJoinClan && !PlayerState.IsTutorialCompleted("ChatTutorial-1") && StatusMenu.instance != null && !TutorialManager.IsPlayingTutorial())
                        {
                            // The call is delayed 0.5 s and tied to this object, so
                            // LeanTween.cancel(gameObject) in OnDestroy drops it if it is still
                            // pending.
                            LeanTween.delayedCall(gameObject, 0.5f, () =>
                            {
                                TutorialManager.instance.MyForegroundManipulator = StatusMenu.instance.GetComponentInChildren<ForegroundManipulator>();
                                TutorialManager.instance.PlayTutorial("ChatTutorial-1");
                            });
                        }
				    } 
				}  				    
		    } else {                
				ShowNoClanPanel();									
		    }
        }
	}

	/// <summary>
	/// Public and without the HUD-state check that ClanPressed applies; a running tutorial is
	/// advanced before the tabs change.
	/// </summary>
	public void ShowNoClanPanel() {
		if (_currentTab == SocialPanelTabs.NoClan) {
				AnimateMainPanel(false);
			} else {
                if (TutorialManager.IsPlayingTutorial())
                {
                    TutorialManager.instance.ContinueClanTutorial(0.3f);
                }

                TabChanged();
                if (NoClanPanel != null) {
					_currentTab = SocialPanelTabs.NoClan;
					UpdateTitle(Localizer.Key("clan_join_a_pack")); 
                    if (ClanIcon != null) {
                        ClanIcon.SetActive(true);
					}
											 
					NoClanPanel.SetActive (true);

                    if (LevelReqPanel != null)
                    {
                        // Shown only when clans are on and the player is below the join level; for
                        // example, LevelToJoinClans 20 with MaxLevelCompleted 15 shows it, and 20
                        // does not.
                        LevelReqPanel.SetActive(GameConfig.instance.Mode.ClansEnabled && GameConfig.instance.LevelToJoinClans > PlayerState.MaxLevelCompleted);
                    }

                    if (ClansUnavailable != null)
                    {
                        // Shown only when clans are off, which is exactly when the level
                        // requirement above is hidden, so at most one of the two appears.
                        ClansUnavailable.SetActive(!GameConfig.instance.Mode.ClansEnabled);
                    }

                    if (NoClanIntroPanel != null) {
                        NoClanIntroPanel.SetActive(GameManager.CanJoinClan);
					}

					AnimateMainPanel (true);   
				}
			}
    }
	
	public void SettingsPressed() {
		if (GameManager.HUDState == HUDState.ALL || GameManager.HUDState == HUDState.TOP) {
			if (_currentTab == SocialPanelTabs.Settings) {
				AnimateMainPanel(false);
			} else {
				TabChanged ();
				if (SettingsPanel != null) {
                    _currentTab = SocialPanelTabs.Settings;
                    UpdateTitle(Localizer.Key("settings_title"));
				    if (SettingIcon != null) {
					    SettingIcon.SetActive(true);
				    }
			
				    ServiceManager.Analytics.AppPopupClicked("SocialPanel", "SettingsButton");
                    SettingsPanel.SetActive(true);
                    AnimateMainPanel(true);
				}
			}
		}
	}
	
    /// <summary>
    /// Also reactivates the title object, which ClanPressed hides.
    /// </summary>
    private void UpdateTitle(string title) {
        if (TitleText != null) {
            TitleText.text = title;
            TitleText.gameObject.SetActive(true);
        }
    }

	/// <summary>
	/// Deactivates every tab sub-panel and icon, plus ClanLockedPanel, and closes any open park
	/// favorite. It leaves _currentTab unchanged; callers set it.
	/// </summary>
	void TabChanged() {
		if (MessagesPanel != null) {	MessagesPanel.SetActive(false); }		
		if (MessageIcon != null) {	MessageIcon.SetActive(false); }
		
		if (MapPanel != null) { MapPanel.SetActive(false);	}	

		if (InvitePanel != null) {	InvitePanel.SetActive(false);	}		
		if (EventPanel != null) {	EventPanel.SetActive(false); }		
		
		if (ClanPanel != null) {	ClanPanel.SetActive(false);	}
		if (ClanIcon != null) { ClanIcon.SetActive(false); }
		
		if (NoClanPanel != null) {	NoClanPanel.SetActive(false);	}
		
		if (ClanLockedPanel != null) {	ClanLockedPanel.SetActive(false); }
		
		if (SettingsPanel != null) {	SettingsPanel.SetActive(false);	}
		if (SettingIcon != null) {	SettingIcon.SetActive(false); }

		if (ChatPanel != null) {	ChatPanel.SetActive(false);	}
		if (ChatIcon != null) {	ChatIcon.SetActive(false);	}
		
		if (ParkController.instance != null) {	ParkController.instance.CloseFavorite(); }

	}

    /// <summary>
    /// Runs on CLANS_DISABLED: closes the panel if a tab is open, lays out the strip again and ends
    /// any running tutorial.
    /// </summary>
    void onClansDisabled(object param)
    {
        AnimateMainPanel(false);
        CheckSocialObjects();

        if (TutorialManager.IsPlayingTutorial())
        {
            TutorialManager.instance.EndCurrentTutorial();
        }
    }

	/// <summary>
	/// Cancels a pending delayed TabChanged and every tween or delayed call on this object and the
	/// gem effect, so none of them fire after destruction.
	/// </summary>
	void OnDestroy() {
		Util.CancelInvoke (this, TabChanged);
		
		LeanTween.cancel(gameObject);
        if (GemIdleFX != null) {
            LeanTween.cancel(GemIdleFX);
        }
	}
}
