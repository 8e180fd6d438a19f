/*
 * Shows the event badge only while the active event reports itself active. Visibility is rechecked
 * on END_OF_CONTENT_EVENT_CHANGED and on ticks while the event is inactive. The timer counts down
 * to the start cutoff first, then shows the full time left.
 */
using gs;
using UnityEngine;

public class EndOfContentEventBadgeController : EventBadgeController {
  protected override void Start() {
    base.Start();
  }

  protected override void setVisible() {
    _evt = ServiceManager.SocialEventsManager.GetActiveEvent<EndOfContentEvent>();
    if (_evt != null) {
      gameObject.SetActive(_evt.IsActive());
    } else {
      gameObject.SetActive(false);
    }
  }

  public override void OnClick() {
    // The EventBadgePressed flag blocks pushing a second menu while it stays set.
    if (StatusMenu.instance != null && !StatusMenu.instance.EventBadgePressed) {
      StatusMenu.instance.EventBadgePressed = true;
      GameManager.ActionFSM.PushState(new ActionEndOfContentEventMenu(firstTime: false, replay: false), true);
    }
  }

  protected override void registerForEvents() {
    WorldEventManager.RegisterForEvent(WorldEventType.END_OF_CONTENT_EVENT_CHANGED, endOfContentReached);
    base.registerForEvents();
  }

  protected override void onTick(object param = null) {
    _evt = ServiceManager.SocialEventsManager.GetActiveEvent<EndOfContentEvent>();
    if (_evt != null) {
      var etoc = _evt as EndOfContentEvent;

      if (etoc != null && etoc.IsActive()) {
        etoc.ValidateClock();
        if (etoc != null) {
          // Before the start cutoff, the label counts down to that cutoff. Afterwards it counts
          // down to the event's end.
          if (!etoc.IsStartTimeOver()) {
            var left = etoc.StartTimeLeft();
            setTimerLabel(left);
          } else {
            var left = etoc.TimeLeft();
            setTimerLabel(left);
          }
        }
      } else {
        setVisible();
      }
    }
  }

  private void endOfContentReached(object param) {
    setVisible();
  }

  protected override void OnDestroy() {
    // Unregisters the handler added in registerForEvents so a destroyed badge gets no further
    // callbacks.
    WorldEventManager.UnRegisterForEvent(WorldEventType.END_OF_CONTENT_EVENT_CHANGED, endOfContentReached);
    base.OnDestroy();
  }
}
