/*
 * Drives the popup shown before a level starts. Init takes the level number and fills in the level
 * title, the game-type text and animal intro scene, earned stars, hard-mode styling, a win-streak
 * reward cloud and a friends leaderboard. It picks signed-in or signed-out layouts for both
 * portrait and landscape. The social and client events registered in OnEnable either redo the
 * layout or request scores; scores that arrive are cached in _cachedLeaderboard and drawn by
 * RefreshLeaderboardElements. The close, play, invite and login handlers share the
 * _otherButtonPressed flag, so further presses are ignored until something clears it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public class PregameMenuController : BaseMenuController {
    public Animator MainAnimator;
    public GameObject SpeechBubble;
    
    public EnvDialogSceneController DialogSceneController;
    public GameObject LeaderboardFriendPrefab;
    public GameObject StreakUIPrefab;

    public RectTransform WinStreakLocator;
    public GameObject WinStreakTextPanel;
    public Text WinStreakTextLabel;

    /// <summary>
    /// Level number passed to Init; a value of zero or below skips the game-type, win-streak and
    /// social layout work.
    /// </summary>
    int _levelToPlay;

    /// <summary>
    /// Init enables this component exactly when closing is disabled, the inverse of the on-screen
    /// close buttons.
    /// </summary>
    public PhysicalBackButton _playTutorialBackButton;

    [Header("Portrait")]
    public Canvas MainCanvas;
    public Text PortraitLevelLabel;
    public Text PortraitGametypeDesc;
    public RectTransform PortraitScrollPanel;
    public GameObject PortraitSignedInLayout;
    public GameObject PortraitSignedOutLayout;
    public GameObject FacebookSignedOutButton;
    public GameObject WeiboSignedOutButton;
    public GameObject PortraitStarPanel;
    public GameObject[] PortraitStars;
    public GameObject PortraitCloseButton;
    public ContentEventGuide MyContentEventGuide;

    /// <summary>
    /// Spawned at runtime by Init, so it is kept out of serialization; it stays null when no streak
    /// reward is shown.
    /// </summary>
    [NonSerialized]
    public LevelNodeStreakUI WinStreakCloud;

    public GameObject PortraitFacebookInviteButton;

    public GameObject HardSign;

    HardModeAssets _hardModeAssets;

    /// <summary>
    /// Invoked by OnPlayPressed after the play action is pushed and before the menu animates away.
    /// </summary>
    public LANVANIAEvent PlayPressedEvent = new LANVANIAEvent();

    [Header("Landscape")]
    public Text LandscapeLevelLabel;
    public Text LandscapeGametypeDesc;
    public RectTransform LandscapeScrollPanel;
    public GameObject LandscapeSignedInLayout;
    public GameObject LandscapeSignedOutLayout;
    
    public GameObject LandscapeStarPanel;
    public GameObject[] LandscapeStars;

    public GameObject LandscapeCloseButton;

    public GameObject LandscapeFacebookInviteButton;

    /// <summary>
    /// Last successful score result from OnStatsReceived. While it is null, RefreshLayout requests
    /// scores instead of redrawing the list.
    /// </summary>
    PlayerLevelInfo[] _cachedLeaderboard;

    /// <summary>
    /// Width per leaderboard entry; only x is used, to size the portrait scroll panel to the number
    /// of entries drawn, e.g. 4 entries give a width of 220.
    /// </summary>
    Vector2 _lbEntrySize = new Vector2(55, 60);

    /// <summary>
    /// When false, Init hides both close buttons and enables the back button component, login
    /// receives the inverted flag, and onStateChangedDuringFtue may close the menu by itself.
    /// </summary>
    bool _isClosingEnabled;

    /// <summary>
    /// Set once Update has turned the background blur on, so OnDestroy removes the blur only if
    /// this menu added it.
    /// </summary>
    bool _hasBlurred;

    /// <summary>
    /// Button debounce. It is cleared by Init, by the social and score callbacks, by the one-second
    /// login delay and by the no-connection warning's callback.
    /// </summary>
    bool _otherButtonPressed;

    /// <summary>
    /// Paired with OnDisable, so these callbacks stop while the menu is inactive.
    /// </summary>
    void OnEnable() {
        ServiceManager.SocialService.SocialConnectionUpdatedEvent.Register(OnSocialConnectionUpdated);
        ServiceManager.SocialService.AppFriendsUpdatedEvent.Register(OnAppFriendsUpdated);
        ServiceManager.M3AClient.StateChangedEvent.Register(onStateChangedDuringFtue);
    }

    void OnDisable() {
        ServiceManager.SocialService.SocialConnectionUpdatedEvent.UnRegister(OnSocialConnectionUpdated);
        ServiceManager.SocialService.AppFriendsUpdatedEvent.UnRegister(OnAppFriendsUpdated);
        ServiceManager.M3AClient.StateChangedEvent.UnRegister(onStateChangedDuringFtue);
    }

    void Update() {
        // Blurs once, after any camera tween has finished. If a blur is already showing, the check
        // repeats every frame until that blur is gone.
        if (!_hasBlurred && !CameraEffects.HasBlur && !CameraManager.IsTweening()) {
            _hasBlurred = true;
            CameraEffects.ShowBlur(true);
        }
    }

    /// <summary>
    /// Sets both fields before the loaders below run, because RefreshLayout, LoadGametype and
    /// LoadStars all read _levelToPlay.
    /// </summary>
    public void Init(int levelToPlay, bool isClosingEnabled = true) {
        _isClosingEnabled = isClosingEnabled;
        _levelToPlay = levelToPlay;

        RefreshLayout();
        LoadGametype();
        LoadStars();

        loadHardMode(levelToPlay);

        if (MainCanvas != null) {
            MainCanvas.worldCamera = CameraManager.GetUICamera();
        }

        // The streak cloud appears only for a positive level when a streak is active, recording is
        // on and the current streak count has at least one reward.
        if (StreakUIPrefab != null && _levelToPlay > 0) {
            AnimalWinStreak winStreakToPlay = WinStreakUtils.GetActiveWinStreak();
            int streak = PlayerState.GetWinStreak();

            if (winStreakToPlay != null) {
                CountablePregameItem[] rewards = winStreakToPlay.GetRewardsForStreak(streak);

                if (WinStreakUtils.IsRecordingWinStreak && rewards.Length > 0) {
                    SoundManager.PlaySFX("winstreak_pregame", 0.5f);

			        WinStreakCloud = Util.Spawn<LevelNodeStreakUI>(StreakUIPrefab);

                    if (WinStreakCloud != null) {
                        WinStreakCloud.Init(rewards, null, false);
                        Util.SetLayerAll(WinStreakCloud.gameObject, LayerMask.NameToLayer("UI"));
                        Util.SetRenderOrderAll(WinStreakCloud.gameObject, "AboveFTUE");

                        if (WinStreakLocator != null) {
                            // The cloud is parented under the locator with a fixed scale of 22, a
                            // fixed offset and a 180-degree turn around Y.
                            WinStreakCloud.transform.SetParent(WinStreakLocator);
                            WinStreakCloud.transform.localScale = Vector3.one * 22;
                            WinStreakCloud.transform.localPosition = new Vector3(49, -55, 0);
                            WinStreakCloud.transform.localRotation = Quaternion.Euler(0, 180, 0);
                        }

                        // Disabling the billboard component leaves orientation to the fixed
                        // 180-degree Y turns set here on the cloud and on its Cloud child.
                        CameraBillboard billboard = WinStreakCloud.GetComponentInChildren<CameraBillboard>();

                        if (billboard != null) {
                            billboard.enabled = false;
                            WinStreakCloud.transform.localRotation = Quaternion.Euler(0, 180, 0);
                            WinStreakCloud.Cloud.transform.localRotation = Quaternion.Euler(0, 180, 0);
                        }

                        if (WinStreakTextPanel != null && WinStreakTextLabel != null) {
                            // Uses the singular key by default and the plural key only above 1, so
                            // a streak of 0 or 1 reads singular and a streak of 3 uses
                            // win_streak_wins with "3".
                            string winStreakLabel = Localizer.Key("win_streak_win", new string[] { streak.ToString() });

                            if (streak > 1) {
                                winStreakLabel = Localizer.Key("win_streak_wins", new string[] { streak.ToString() });
                            }

                            WinStreakTextLabel.text = winStreakLabel;
                            WinStreakTextPanel.SetActive(true);
                        }
                    }
                }
            }
        }

        // Re-arms the button debounce for this showing of the menu.
        _otherButtonPressed = false;
        if (GameManager.IsContentEventLevel(_levelToPlay) && MyContentEventGuide != null) {
            MyContentEventGuide.gameObject.SetActive(true);
            MyContentEventGuide.Init(true, _levelToPlay);
        }
        else if (MyContentEventGuide != null)
        {
            MyContentEventGuide.gameObject.SetActive(false);
        }

        // The close buttons are toggled only when both references are assigned.
        if (PortraitCloseButton != null && LandscapeCloseButton != null) {
            PortraitCloseButton.SetActive(_isClosingEnabled);
            LandscapeCloseButton.SetActive(_isClosingEnabled);
        }

        if (_playTutorialBackButton != null) {
            _playTutorialBackButton.enabled = !_isClosingEnabled;
        }

        SoundManager.PlaySting("pregame_stg");
    }

    /// <summary>
    /// HardModeAssets is optional on the same object. When it reports the level as hard, its
    /// effects start, the hard sign is shown and the portrait level label turns white. Nothing is
    /// switched back when the level is not hard.
    /// </summary>
    private void loadHardMode(int levelToPlay) 
    {
        _hardModeAssets = GetComponent<HardModeAssets>();
        if (_hardModeAssets != null && _hardModeAssets.IsActive(levelToPlay)) {
            _hardModeAssets.InitHardMode();
            _hardModeAssets.InitHardLevelIdleEffect();

            if(HardSign != null)
            {
                HardSign.SetActive(true);    
            }

            if(PortraitLevelLabel != null)
            {
                PortraitLevelLabel.color = Color.white;
            }
        }
    }

    /// <summary>
    /// Normal positive levels get the signed-in or signed-out layout; content-event levels and
    /// levels of zero or below get all four layouts hidden. The layouts change only when all four
    /// are assigned. The title is always set, with the number padded to two digits, e.g. 7 becomes
    /// "07".
    /// </summary>
    public void RefreshLayout() {
        if (_levelToPlay > 0 && !GameManager.IsContentEventLevel(_levelToPlay)) {
            if (LandscapeSignedInLayout != null && LandscapeSignedOutLayout != null 
                && PortraitSignedInLayout != null && PortraitSignedOutLayout != null ) {
                LandscapeSignedInLayout.SetActive(false);
                PortraitSignedInLayout.SetActive(false);
                LandscapeSignedOutLayout.SetActive(false);
                PortraitSignedOutLayout.SetActive(false);

                // Counts as signed in when connected to the social network, or when
                // GameManager.CanJam is set and the service reports friends.
                bool signedIn = (ServiceManager.SocialService.IsSocialConnected) || (GameManager.CanJam && ServiceManager.SocialService.HasFriends);
                if (signedIn) {
                    LandscapeSignedInLayout.SetActive(true);
                    PortraitSignedInLayout.SetActive(true);

                    // Signed in only through the friends path, without a social connection, so
                    // both invite buttons are hidden.
                    if (signedIn && !ServiceManager.SocialService.IsSocialConnected) {
                        if (PortraitFacebookInviteButton != null && LandscapeFacebookInviteButton != null) {
                            PortraitFacebookInviteButton.SetActive(false);
                            LandscapeFacebookInviteButton.SetActive(false);
                        }
                    }

                    IEnumerable<SocialPlayer> appFriends = ServiceManager.SocialService.AppFriends;

                    // Load leaderboard after everything is up
                    if (_cachedLeaderboard == null) {
                        if (signedIn && appFriends != null && appFriends.Any()) {
                            OnAppFriendsUpdated();
                        }
                    } else {
                        RefreshLeaderboardElements();
                    }
                } else {
                    LandscapeSignedOutLayout.SetActive(true);
                    PortraitSignedOutLayout.SetActive(true);

                    // The configured network decides which one of the two sign-in buttons is
                    // shown.
                    bool isWeibo = SocialNetworkConfig.Network == SocialNetwork.Weibo;
                    WeiboSignedOutButton.SetActive(isWeibo);
                    FacebookSignedOutButton.SetActive(!isWeibo);
                }
            }
        }
        else if (LandscapeSignedInLayout != null && LandscapeSignedOutLayout != null 
            && PortraitSignedInLayout != null && PortraitSignedOutLayout != null) {
            LandscapeSignedInLayout.SetActive(false);
            PortraitSignedInLayout.SetActive(false);
            LandscapeSignedOutLayout.SetActive(false);
            PortraitSignedOutLayout.SetActive(false);
        }

        string levelString = Localizer.Key("level_title_v0", new string[] { _levelToPlay.ToString("00") });

        if (PortraitLevelLabel != null) {
            PortraitLevelLabel.text = levelString;
        }

        if (LandscapeLevelLabel != null) {
            LandscapeLevelLabel.text = levelString;
        }
    }

    /// <summary>
    /// Destroys the existing children of both scroll panels, then looks at up to 3 cached entries
    /// (when the quality config limits leaderboards) or up to 6. An entry is drawn only if it
    /// resolves to a profile and has a high score above 0. The rank passed is index + 1, so if
    /// entry 2 is skipped, entry 3 still shows rank 3.
    /// </summary>
    void RefreshLeaderboardElements() {
        if (_cachedLeaderboard != null) {
            // Clear friend sections
            foreach (Transform item in PortraitScrollPanel.transform) {
                Destroy(item.gameObject);
            }

            foreach (Transform item in LandscapeScrollPanel.transform) {
                Destroy(item.gameObject);
            }

            int onScreen = 0;
            int max = _cachedLeaderboard.Length;

            if (QualityConfig.Current.LimitLeaderboards) {
                max = Mathf.Min(max, 3);
            } else {
                max = Mathf.Min(max, 6);
            }

            for (int i = 0; i < max; i++) {
                SocialFriend friend = null;

                if (_cachedLeaderboard[i].IsMyInfo) {
                    // The player's own row uses the social profile. Without one, a placeholder is
                    // built from the client id and the localized "you".
                    friend = ServiceManager.SocialService.MyProfile;

                    if (friend == null) {
                        string clientId = ServiceManager.M3AClient.ClientId;
                        friend = new SocialFriend(clientId, Localizer.Key("you"),
                            ServiceManager.PlayerDisplayDataTracker.GetProfilePictureLoader(clientId), false);
                    }
                } else {
                    string id = _cachedLeaderboard[i].FriendId;
                    // An id with no matching app friend leaves friend null, and that entry is
                    // skipped.
                    var appFriend = ServiceManager.SocialService.AppFriends.FirstOrDefault(f => f.MySocialFriend.Id == id);
                    if (appFriend != null) {
                        friend = appFriend.MySocialFriend;
                    }
                }

                if (friend != null && _cachedLeaderboard[i].HighScore > 0) {
                    onScreen++;
                    GameObject btnObj = GameObject.Instantiate(LeaderboardFriendPrefab) as GameObject;
                    if (btnObj != null) {
                        btnObj.transform.SetParent(PortraitScrollPanel.transform);
                        if (btnObj.GetComponent<LeaderboardFriendController>() != null) {
                            btnObj.GetComponent<LeaderboardFriendController>().Init(i + 1, _cachedLeaderboard[i].HighScore, friend);
                        }

                        btnObj.transform.localScale = Vector3.one;
                        btnObj.transform.localRotation = Quaternion.Euler(Vector3.zero);
                        btnObj.transform.localPosition = Vector3.zero;
                    }
                }
            }

            // Only drawn entries count toward the width, e.g. 3 drawn entries give 165.
            PortraitScrollPanel.sizeDelta = new Vector2(onScreen * _lbEntrySize.x, PortraitScrollPanel.sizeDelta.y);
        }
    }

    /// <summary>
    /// Only positive levels are handled. If the dialog controller is missing or the level type is
    /// unknown, the description stays empty, and both labels are still written.
    /// </summary>
    void LoadGametype() {
        if (_levelToPlay > 0) {
            string gameType = string.Empty;

            string level = LevelConfig.GetLevelType(_levelToPlay);
            if (DialogSceneController != null) {

                // Registered before InitScene, so a load that completes during InitScene still
                // reaches onLevelTypeAnimalLoaded.
                DialogSceneController.LevelTypeAnimalLoadedEvent.Register(onLevelTypeAnimalLoaded);
                DialogSceneController.InitScene(level);
                if (level != null) {
                    switch (level) {
                        case "path":
                            gameType = Localizer.Key("gametype_path");
                            SoundManager.PlaySFX("pregame_turtle", 2.5f, gameObject);
                            break;
                        case "race":
                            gameType = Localizer.Key("gametype_race");
                            SoundManager.PlaySFX("pregame_turtle", 2.5f, gameObject);
                            SoundManager.PlaySFX("hare_pregame", 6.2f, gameObject);
                            break;
                        case "waffle":
                            gameType = Localizer.Key("gametype_panda");
                            SoundManager.PlaySFX("panda_pregame", 0.5f, gameObject);
                            break;
                        case "gold":
                            gameType = Localizer.Key("gametype_penguin");
                            SoundManager.PlaySFX("penguin_sad", 1f);
                            break;
                        case "hippo":
                            gameType = Localizer.Key("gametype_hippo");
                            SoundManager.PlaySFX("frog_pregame", 0.5f, gameObject);
                            SoundManager.PlaySFX("hippo_emerge", 0.2f, gameObject);
                            break;
                        case "pop":
                            gameType = Localizer.Key("gametype_parakeet");
                            SoundManager.PlaySFX("parakeet_fly");
                            SoundManager.PlaySFX("parakeet_chirp");
                            SoundManager.PlaySFX("parakeet_land", 1.4f, gameObject);
                            break;
                    }
                }
            }

            if (PortraitGametypeDesc != null) {
                PortraitGametypeDesc.text = gameType;
            }

            if (LandscapeGametypeDesc != null) {
                LandscapeGametypeDesc.text = gameType;
            }
        }
    }

    /// <summary>
    /// Turns on one star object per earned star in each orientation, bounded by the array length,
    /// e.g. 2 stars on a 3-slot array light slots 0 and 1. Stars are only ever switched on here. An
    /// unplayed level hides both panels; a played level with no record leaves them unchanged.
    /// </summary>
    void LoadStars() {
        if (PlayerState.HasPlayedLevel(_levelToPlay)) {
            LevelRecord rec = PlayerState.GetLevelRecord(_levelToPlay);
            
            if (rec != null) {
                for (int i = 0; i < rec.Stars; i++) {
                    if (PortraitStars != null && PortraitStars.Length > i) {
                        PortraitStars[i].SetActive(true);
                    }
                    
                    if (LandscapeStars != null && LandscapeStars.Length > i) {
                        LandscapeStars[i].SetActive(true);
                    }
                }
                
                if (PortraitStarPanel != null) {
                    PortraitStarPanel.SetActive(true);
                }
                
                if (LandscapeStarPanel != null) {
                    LandscapeStarPanel.SetActive(true);
                }
            }
        } else {
            if (PortraitStarPanel != null) {
                PortraitStarPanel.SetActive(false);
            }
            
            if (LandscapeStarPanel != null) {
                LandscapeStarPanel.SetActive(false);
            }
        }
    }

    public void OnClosePressed() {
        if (!_otherButtonPressed) {
            _otherButtonPressed = true;

            // Clears the selected level on close only; play leaves it as it is.
            GameManager.SelectedLevel = 0;
            CloseMenu();
        }
    }

    void CloseMenu() {
        SoundManager.PlaySFX("popup_close");
        AnimateOffScreenToBottom();
        ServiceManager.Analytics.AppPopupClicked("PregameMenuNew", ClickType.close);
    }

    /// <summary>
    /// Fires the Close trigger when an animator exists and pops this menu with a zero delay
    /// straight away.
    /// </summary>
    public void AnimateOffScreenToBottom() {
        if (MainAnimator != null) {
            MainAnimator.SetTrigger("Close");
        }

        MenuManager.PopMenu(gameObject, 0f, false);
    }

    /// <summary>
    /// Ignored while the asset manager is busy or after another button press. The flag is not
    /// cleared here, so play acts at most once per Init.
    /// </summary>
    public void OnPlayPressed() {
        if (!ServiceManager.AssetManager.IsBusy() && !_otherButtonPressed) {
            _otherButtonPressed = true;
            SoundManager.PlaySFX("pre_game_play_button");

            // Repeats the reward lookup from Init and adds each reward as a game bonus tagged
            // "WinStreak" before the play action is pushed.
            if (WinStreakUtils.IsRecordingWinStreak) {
                int winStreak = PlayerState.GetWinStreak();

                AnimalWinStreak winStreakToPlay = WinStreakUtils.GetActiveWinStreak();

                if (winStreakToPlay != null) {
                    CountablePregameItem[] rewards = winStreakToPlay.GetRewardsForStreak(winStreak);

                    foreach (CountablePregameItem reward in rewards) {
                        RedeemableItem item;
                        item = RedeemableItem.Create(reward.Item.ToString(), reward.Count);
                        PlayerState.AddGameBonus(item, "WinStreak");
                    }
                }
            }

            GameManager.ActionFSM.PushState(new ActionMoveInAndPlay(_levelToPlay), true);

            PlayPressedEvent.Invoke();
                        
            AnimateOffScreenToBottom();
            ServiceManager.Analytics.AppPopupClicked("PregameMenuNew", ClickType.play);
        }
    }

    /// <summary>
    /// The press sound plays even when the press is debounced. With a connection and a network, the
    /// menu closes and the chain opens the invite popup and then a pregame menu for the same level.
    /// </summary>
    public void OnInvitePressed() {
        SoundManager.PlaySFX("button_press");

        if (!_otherButtonPressed) {
            _otherButtonPressed = true;
            if (ServiceManager.SocialService.IsSocialConnected) {
                if (DeviceManager.IsDeviceConnectedToNetwork) {
                    SoundManager.PlaySFX("popup_close");
                    AnimateOffScreenToBottom();

                    GameManager.ActionFSM.Chain(new ActionSocialMenu("InviteFriendsPopup", GameStateGroup.WORLD));
                    GameManager.ActionFSM.Chain(new ActionPreGameMenu(_levelToPlay, true));
                    GameManager.ActionFSM.PushChain(true);
                } else {
                    // The this != null check relies on Unity's destroyed-object comparison, so a
                    // menu destroyed while the warning was open is not touched.
                    MenuManager.ShowWarning(Localizer.Key("popup_error_title"), Localizer.Key("popup_no_connection_desc"), WarningController.ButtonCategories.Okay, () => { if (this != null) {
                                _otherButtonPressed = false;
                            }
                        }, null);
                }
            } 
        }
    }

    /// <summary>
    /// The login call gets the inverse of _isClosingEnabled. Buttons are re-armed after 1 second by
    /// a tween tied to this object, which OnDestroy cancels.
    /// </summary>
    public void OnLoginPressed() {
        if (!_otherButtonPressed) {
            _otherButtonPressed = true;
            socialLogin(SocialReferenceType.Pregame, !_isClosingEnabled);
            LeanTween.delayedCall(gameObject, 1f, () => {
                _otherButtonPressed = false;
            }); 
        }
    }

    /// <summary>
    /// Runs on client state changes. When closing is disabled and the player has completed this
    /// level or a later one, the menu closes itself.
    /// </summary>
    void onStateChangedDuringFtue() {
        if (!_isClosingEnabled && PlayerState.MaxLevelCompleted >= _levelToPlay) {
            SoundManager.PlaySFX("popup_close");
            AnimateOffScreenToBottom();
        }
    }

    /// <summary>
    /// On a response other than Ok, the previous cache stays and the layout is not refreshed.
    /// </summary>
    void OnStatsReceived(LevelScoresResult result) {
        _otherButtonPressed = false;
        if (result.Response == ResponseCode.Ok) {
            _cachedLeaderboard = result.LevelScores;
            RefreshLayout();
        }
    }

    void OnSocialConnectionUpdated() {
        _otherButtonPressed = false;
        RefreshLayout();
    }

    /// <summary>
    /// RefreshLayout also calls this directly when friends exist but no scores are cached yet.
    /// </summary>
    void OnAppFriendsUpdated() {
        _otherButtonPressed = false;
        ServiceManager.SocialService.GetSocialHighScoresForLevel(_levelToPlay, true, PlayerState.MaxLevelCompleted, OnStatsReceived);
    }

    /// <summary>
    /// Cancels tweens on this object and the speech bubble, removes the orientation and
    /// animal-loaded subscriptions, and removes the blur only if Update added it.
    /// </summary>
    protected override void OnDestroy() {
        base.OnDestroy();
        LeanTween.cancel(gameObject);

        if (DeviceManager.instance != null) {
            DeviceManager.instance.DeviceOrientationChangedEvent.UnRegister(SetOrientation);
        }

        if (SpeechBubble != null) {
            LeanTween.cancel(SpeechBubble);
        }

        if (DialogSceneController!=  null) {
            DialogSceneController.LevelTypeAnimalLoadedEvent.UnRegister(onLevelTypeAnimalLoaded);
        }

        if (_hasBlurred) {
            CameraEffects.ShowBlur(false);
        }
    }

	/// <summary>
	/// Unregisters itself and then reveals the scene. The speech-bubble sound and scale tween start
	/// 0.5 s later; the tween is bound to the bubble so OnDestroy can cancel it. The target x scale
	/// of -1 mirrors the bubble.
	/// </summary>
	void onLevelTypeAnimalLoaded(GameObject animal)
	{
		if (SpeechBubble != null)
		{
			SoundManager.PlaySFX("animal_footsteps");
            SoundManager.PlaySFX("animal_slide");

			LeanTween.delayedCall (SpeechBubble, 0.5f, () => {
                SoundManager.PlaySFX ("speech_bubble");
                LeanTween.scale(SpeechBubble, new Vector3(-1, 1, 1), 0.3f).setEase(LeanTweenType.easeInOutCirc);
			});
		}
		
		if(DialogSceneController != null)
		{
			DialogSceneController.LevelTypeAnimalLoadedEvent.UnRegister(onLevelTypeAnimalLoaded);
			DialogSceneController.RevealScene();
		}
	}

}
