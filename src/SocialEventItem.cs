/*
 * One row in the event list. Init stores the event, sets the title and description from the
 * event's name, and registers for the world TICK event to refresh the countdown. It also calls the
 * tick handler once so the timer shows immediately. OnDestroy unregisters. Pressing the row hides
 * the social panel, shows the event's intro dialog and pushes an FSM chain.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SocialEventItem : MonoBehaviour {
  public Text TitleLabel;
  public Text DescLabel;
  public Image BackgroundArt;
  public RawImage RewardIcon;
  public Text TimerLabel;

  private SocialEvent _currentEvent = null;

  public void Init(SocialEvent sEvent) {
    _currentEvent = sEvent;
    if (_currentEvent != null) {

      LoadText();
      if (BackgroundArt != null) {
      }

      if (RewardIcon != null) {
      }

      WorldEventManager.RegisterForEvent(WorldEventType.TICK, onTick);
      onTick();

    }
  }

  private void LoadText() {
    string name = _currentEvent.Name;
    if (DescLabel != null && TitleLabel != null) {
      // Checked in order and the first match wins, so a name containing both "Team" and
      // "Collection" takes the Team branch. If a name matches no branch, or a Team event is not a
      // TeamCollectionEvent, the labels are left as they were.
      if (name.Contains("Team")) {
        TeamCollectionEvent collectionEvent = _currentEvent as TeamCollectionEvent;
        if (collectionEvent != null) {
          TitleLabel.text = Localizer.Key("event_team_collection_title");
          // The description shows the raw event ID, not a localized string.
          DescLabel.text = collectionEvent.EventId;
        }
      }
      else if (name.Contains("Collection")) {
        TitleLabel.text = Localizer.Key("event_collection_title");
        DescLabel.text = Localizer.Key("event_collection_desc_short");
      }
      else if (name.Contains("Progression")) {
        TitleLabel.text = Localizer.Key("event_progression_title");
        DescLabel.text = Localizer.Key("event_progression_desc");
      }
      else if (name.Contains("Happy")) {
        TitleLabel.text = Localizer.Key("event_happyhour_title");
        DescLabel.text = Localizer.Key("event_happyhour_desc");
      }
      else if (name.Contains("Content")) {
        TitleLabel.text = Localizer.Key("event_content_title");
        DescLabel.text = Localizer.Key("event_content_desc");
      }
    }
  }

  public void OnPress() {
    if (_currentEvent != null && StatusMenu.instance != null && StatusMenu.instance.SocialPanel != null) {
      StatusMenu.instance.SocialPanel.AnimateMainPanel(false);
      _currentEvent.ShowIntroDialog();
      GameManager.ActionFSM.PushChain();
    }
	}

  private void onTick(object param = null) {
    if (TimerLabel != null && _currentEvent != null) {
      // Shows the active time left if positive, otherwise the time until start if positive,
      // otherwise zero. An event that has ended and has no start pending shows a zero timer.
      TimeSpan timeLeft = new TimeSpan(0, 0, 0);
      TimeSpan activeLeft = _currentEvent.TimeLeft();
      if (activeLeft.TotalSeconds > 0d) {
        timeLeft = _currentEvent.TimeLeft();
      }
      else if (_currentEvent.TimeToStart().TotalSeconds > 0d) {
        timeLeft = _currentEvent.TimeToStart();
      }
      TimerLabel.text = Util.GetTimerString(timeLeft);
    }
  }

  private void OnDestroy() {
    WorldEventManager.UnRegisterForEvent(WorldEventType.TICK, onTick);
  }
}
