/*
 * In-game settings popup. On enable it copies the sound and music mute states into the toggles,
 * and toggle changes write straight back to SoundManager. Close and Quit both play the out
 * animation and then pop "SettingsInGameMenu" after _animOutDuration, through a LeanTween delayed
 * call tied to this gameObject. OnDestroy cancels any pending call. Quit then shows a win-streak
 * warning or the quit menu.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SettingsGameController : MonoBehaviour {
  public Animator AnimController;

  public GameObject HowToPlayButton;
  public RectTransform MainPanel;

  [SerializeField]
  private Toggle _soundToggle;

  [SerializeField]
  private Toggle _musicToggle;

  private const string _animOutName = "SettingsAnimOut";

  /// <summary>
  /// Seconds between starting the out animation and popping the menu.
  /// </summary>
  private float _animOutDuration = 0.4f;

  private static System.Action _closeCallback;

  private void OnEnable() {
    if (_soundToggle != null) {
      // Toggle on means muted.
      _soundToggle.isOn = SoundManager.SFXMuted;
    }
    if (_musicToggle != null) {
      _musicToggle.isOn = SoundManager.MusicMuted;
    }

    ModeUpdate();
    SoundManager.PlaySFX("popup_open");
  }

  public void OnClosePressed() {

    if (AnimController != null) {
      AnimController.Play(_animOutName);
    }

    SoundManager.PlaySFX("popup_close");

    // The pop is delayed so the out animation can play before the menu is removed.
    LeanTween.delayedCall(gameObject, _animOutDuration, () => {
      MenuManager.PopMenu("SettingsInGameMenu", 0f);
    });

    // The pause button is re-enabled at once, not after the delay.
    enablePauseButton();

    ServiceManager.Analytics.AppPopupClicked("SettingsInGameMenu", ClickType.close);
  }

  public void OnMusicPressed(bool isMuteToggleSet) {
    SoundManager.MusicMuted = isMuteToggleSet;
  }

  public void OnSFXPressed(bool isMuteToggleSet) {
    SoundManager.SFXMuted = isMuteToggleSet;
  }

  public void HowToPlayPressed() {
    
  }

  public void QuitPressed() {
    if (AnimController != null) {
      AnimController.Play(_animOutName);
    }

    LeanTween.delayedCall(gameObject, _animOutDuration, () => {
      MenuManager.PopMenu("SettingsInGameMenu", 0f);
      // The warning appears only while a win streak is being recorded, the current streak count
      // earns at least one reward, and the board is not an infinite path. Otherwise the quit menu
      // opens directly.
      if (WinStreakUtils.IsRecordingWinStreak &&
          WinStreakUtils.GetActiveWinStreak().GetRewardsForStreak(
          PlayerState.GetWinStreak()).Length > 0 && !BoardUtil.IsInfinitePath()) {
        // The warning menu receives enablePauseButton and openQuitMenu as its two actions.
        MenuManager.PushMenuState(new ActionWinStreakInProgressMenu(
            enablePauseButton, openQuitMenu, Localizer.Key("win_streak_quit_warning")),
            false);
      } else {
        openQuitMenu();
      }
    });

    ServiceManager.Analytics.AppPopupClicked("SettingsInGameMenu", ClickType.quit);
  }

  private void openQuitMenu() {
    MenuManager.PushMenuState(new ActionMenu("QuitMenu", GameStateGroup.BOARD), false);
  }

  private void enablePauseButton() {
    if (BoardUtil.InGameView != null) {
      BoardUtil.InGameView.SetPauseButtonInteractable(true);
    }
  }

  private void ModeUpdate() {
    if (!GameConfig.instance.Mode.HowToPlayEnabled) {
      if (HowToPlayButton != null) {
        HowToPlayButton.SetActive(false);
      }
      if (MainPanel != null) {
        // Without the how-to-play button the panel's height is set to 155, while its width is
        // kept.
        MainPanel.sizeDelta = new Vector2(MainPanel.sizeDelta.x, 155f);
      }
    }
  }

  void OnDestroy() {
    // Cancels pending delayed pops so they do not run against a destroyed object.
    LeanTween.cancel(gameObject);
  }
}
