/*
 * Main settings menu. On enable it lays out the ID labels, social login buttons and Google
 * layouts, subscribes to social-connection, push-registration and platform sign-in events, and
 * syncs its toggles from current settings. Audio, speed and notification handlers write the
 * setting and log it to analytics. Once the intro replay starts, _introPlaying blocks close,
 * support, privacy policy, login and another replay, and this menu is popped after the transition.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SettingsMenuController : BaseMenuController {
  public GameObject FacebookConnectButton;
  public GameObject FacebookLogOutButton;
  public GameObject WeiboConnectButton;
  public GameObject WeiboLogoutButton;
  public GameObject GoogleConnectedLayout;
  public GameObject GoogleDisconnectedLayout;
  public GameObject SupportButton;
  public GameObject HowToPlayButton;

  public GameObject PlayIntroButton;

  public Text FacebookInfoLabel;
  public Text ClientInfoLabel;
  public Text VersionInfoLabel;

  [SerializeField]
  private Toggle _soundToggle;

  [SerializeField]
  private Toggle _musicToggle;

  [SerializeField]
  private Toggle _fastGameToggle;

  [SerializeField]
  private Button _notesButton;

  [SerializeField]
  private Image _notesDisabledIcon;

  [SerializeField]
  private Image _fastGameplayIcon;

  /// <summary>
  /// Ensures the 25-unit shift in updateFromSettings happens once per instance, although that
  /// method runs on every enable.
  /// </summary>
  private bool _positionAdjusted = false;

  [SerializeField]
  private RectTransform _toggleGroupLayout;

  [SerializeField]
  private float _facebookToggleGroupOffsetY;

  private const string _animOutName = "SettingsAnimOut";

  /// <summary>
  /// Set by OnPlayIntro. Nothing in this class resets it, so it stays true for the rest of the
  /// instance's life.
  /// </summary>
  private bool _introPlaying = false;

  private void OnEnable() {
    RefreshLayout();

    ServiceManager.SocialService.SocialConnectionUpdatedEvent.Register(OnSocialConnectionUpdated);
    ServiceManager.NotificationService.RegistrationRecievedEvent.Register(onPushUpdated);
    ServiceManager.PlatformAchievement.SignedInEvent.Register(onGoogleSignInChanged);

    SoundManager.PlaySFX("popup_open");
    updateFromSettings();
    ModeUpdate();
  }
  
  private void OnDisable() {
    ServiceManager.SocialService.SocialConnectionUpdatedEvent.UnRegister(OnSocialConnectionUpdated);
    ServiceManager.PlatformAchievement.SignedInEvent.UnRegister(onGoogleSignInChanged);
  }

  /// <summary>
  /// Each label is hidden first and shown only if its value is non-null, so an empty string still
  /// shows the prefix. The FB ID label appears only while social is connected.
  /// </summary>
  public void RefreshLayout() {
    if (FacebookInfoLabel != null) {
      FacebookInfoLabel.gameObject.SetActive(false);

      if (ServiceManager.SocialService.IsSocialConnected) {
        string socialId = ServiceManager.SocialService.SocialId;
        if (socialId != null) {
          FacebookInfoLabel.gameObject.SetActive(true);
          FacebookInfoLabel.text = "FB ID: " + socialId;
        }
      }
    }
    
    if (ClientInfoLabel != null) {
      ClientInfoLabel.gameObject.SetActive(false);

      string clientId = ServiceManager.SocialService.ClientId;
      if (clientId != null) {
        ClientInfoLabel.gameObject.SetActive(true);
        ClientInfoLabel.text = "ID: " + clientId;
      }
    }

    if (VersionInfoLabel != null) {
      VersionInfoLabel.gameObject.SetActive(false);

      string versionString = DeviceManager.GetClientVersion();
      if (versionString != null) {
        VersionInfoLabel.gameObject.SetActive(true);
        VersionInfoLabel.text = versionString;
      }
    }

    // Only when all four buttons are assigned. With them assigned, exactly one is active: the
    // Weibo network gives connect or logout by connection state, and any other network gives the
    // Facebook equivalents.
    if (FacebookConnectButton != null && FacebookLogOutButton != null && WeiboConnectButton != null && WeiboLogoutButton != null) {
      bool isWeiboPromoted = SocialNetworkConfig.Network == SocialNetwork.Weibo;

      WeiboConnectButton.SetActive(isWeiboPromoted && !ServiceManager.SocialService.IsSocialConnected);
      WeiboLogoutButton.SetActive(isWeiboPromoted && ServiceManager.SocialService.IsSocialConnected);
      FacebookConnectButton.SetActive(!isWeiboPromoted && !ServiceManager.SocialService.IsSocialConnected);
      FacebookLogOutButton.SetActive(!isWeiboPromoted && ServiceManager.SocialService.IsSocialConnected);
    }

    refreshGoogleLogin();
  }

  private void updateFromSettings() {
    if (_soundToggle != null) {
      // Toggle on means muted.
      _soundToggle.isOn = SoundManager.SFXMuted;
    }
    if (_musicToggle != null) {
      _musicToggle.isOn = SoundManager.MusicMuted;
    }
    if (_fastGameToggle != null) {
      _fastGameToggle.isOn = GameManager.FastGameplay;
    }

    if (_fastGameplayIcon != null) {
      _fastGameplayIcon.enabled = GameManager.FastGameplay;
    }

    if (_notesDisabledIcon != null) {
      // The icon shows when notifications are off or no registration ID exists yet.
      _notesDisabledIcon.enabled = !ServiceManager.NotificationService.NotificationsEnabled
          || String.IsNullOrEmpty(ServiceManager.NotificationService.RegistrationId);
    }

    // Hides the fast-play toggle's parent and moves the grandparent 25 units right, once per
    // instance.
    if (!GameConfig.instance.Board.ShowFastPlayInSettings) {
      if (_fastGameplayIcon != null) {
        _fastGameplayIcon.transform.parent.gameObject.SetActive(false);
        if (!_positionAdjusted) {
          _positionAdjusted = true;
          Vector3 pos = _fastGameplayIcon.transform.parent.parent.localPosition;
          pos.x += 25f;
          _fastGameplayIcon.transform.parent.parent.localPosition = pos;
        }
      }
    }
  }

  public void OnClosePressed() {
    if (!_introPlaying) {
      SoundManager.PlaySFX("popup_close");
      MenuManager.PopMenu(gameObject, 0.25f);
      ServiceManager.Analytics.AppPopupClicked("SettingsMenu", ClickType.close);
    }
  }

  public void OnMusicPressed(bool isMuteToggleSet) {
    SoundManager.MusicMuted = isMuteToggleSet;
    // The analytics value is the bool's text, "True" or "False".
    ServiceManager.Analytics.AppConfig(AppConfigType.game_music, isMuteToggleSet.ToString());
  }

  public void OnSFXPressed(bool isMuteToggleSet) {
    SoundManager.SFXMuted = isMuteToggleSet;
    ServiceManager.Analytics.AppConfig(AppConfigType.game_sound, isMuteToggleSet.ToString());
  }

  public void OnFastPressed() {
    // Flips GameManager's stored value rather than reading the toggle, so the stored state is the
    // source of truth.
    bool toggleState = !GameManager.FastGameplay;
    GameManager.FastGameplay = toggleState;
    ServiceManager.Analytics.AppConfig(AppConfigType.game_speed, toggleState.ToString());

    if (_fastGameplayIcon != null) {
      _fastGameplayIcon.enabled = toggleState;
    }
  }

  public void OnGoogleConnectPressed() {
    if (DeviceManager.IsDeviceConnectedToNetwork) {
      ServiceManager.PlatformAchievement.SignIn();
    }
    else {
      // Without a network the user is warned and no sign-in is attempted.
      MenuManager.ShowWarning(Localizer.Key("warning"), Localizer.Key("popup_no_connection_desc"));
    }
  }

  public void OnGoogleDisconnectPressed() {
    ServiceManager.PlatformAchievement.SignOut();

    // Refreshes at once after sign-out. Sign-in results arrive later through SignedInEvent.
    refreshGoogleLogin();

  }

  public void OnGoogleShowUIPressed() {
    ServiceManager.PlatformAchievement.DisplayAchievements();
  }

  public void NotificationsPressed() {
    // The new state is true unless notifications are enabled and registered. For example, if they
    // are enabled but RegistrationId is empty, the state stays true and the disabled icon still
    // shows, because the ID is empty.
    bool toggleState = !ServiceManager.NotificationService.NotificationsEnabled || String.IsNullOrEmpty(ServiceManager.NotificationService.RegistrationId);
    ServiceManager.NotificationService.NotificationsEnabled = toggleState;
    ServiceManager.Analytics.AppConfig(AppConfigType.game_push_notifications, toggleState.ToString());


    if (_notesDisabledIcon != null) {
      _notesDisabledIcon.enabled = String.IsNullOrEmpty(ServiceManager.NotificationService.RegistrationId) || !toggleState;
    }
  }

  public void OnSupportPressed() {
    if (!_introPlaying) {
      ServiceManager.Analytics.AppPopupClicked("SocialPanel", "SupportButton");
      ServiceManager.M3AClient.SupportLink();
    }
  }

  public void HowToPlayPressed() {
    
  }

  public void PrivacyPolicyPressed() {
    if (!_introPlaying) {
      Util.OpenUrl(GameConfig.instance.PrivacyPolicyUrl);
    }
  }

  private void OnSocialConnectionUpdated() {
    RefreshLayout();
  }

  private void onPushUpdated() {
    if (_notesDisabledIcon != null) {
      _notesDisabledIcon.enabled = !ServiceManager.NotificationService.NotificationsEnabled || String.IsNullOrEmpty(ServiceManager.NotificationService.RegistrationId);
    }
  }

  public void OnPlayIntro() {
    if (!_introPlaying) {
      _introPlaying = true;
      // OnIntroLeaves runs when the transition finishes.
      SafariParkTransitionController.TransitionLeavesIn(OnIntroLeaves);
    }
  }

  private void OnIntroLeaves() {

    if(GameManager.ActionFSM != null) {
      GameManager.ActionFSM.PushState(new ActionIntroStory());
    }

    // Unity's overloaded check: false if this menu was destroyed during the transition, in which
    // case the pop is skipped.
    if(this != null) {
      MenuManager.PopMenu(gameObject, 0f);
    }
  }

  public void OnLoginPressed() {
    if (!_introPlaying) {
      socialLogin(SocialReferenceType.Settings, false);
    }
  }

  private void ModeUpdate() {
  }

  private void onGoogleSignInChanged(bool isSignedIn) {
    Log.Debug(this, "onGoogleSignInChanged = " + isSignedIn);
    refreshGoogleLogin();
  }

  /// <summary>
  /// Both layouts must be assigned. With GPGS enabled one of them shows, chosen by sign-in state;
  /// otherwise both are hidden.
  /// </summary>
  private void refreshGoogleLogin() {
    if (GoogleConnectedLayout != null && GoogleDisconnectedLayout != null) {

      if (GameConfig.instance.Mode.GPGSEnabled) {
        bool isSignedIn = ServiceManager.PlatformAchievement.IsSignedIn;
        Log.Debug(this, "Refresh Signin = " + isSignedIn);
        GoogleConnectedLayout.SetActive(isSignedIn);
        GoogleDisconnectedLayout.SetActive(!isSignedIn);
      }
      else {
        GoogleConnectedLayout.SetActive(false);
        GoogleDisconnectedLayout.SetActive(false);
      }
    }
  }
}
