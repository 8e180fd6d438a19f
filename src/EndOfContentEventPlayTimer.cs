/*
 * Each tick shows the active event's play time left, which reaches zero EndGameBuffer seconds
 * before the end.
 */
using gs;
using UnityEngine;

public class EndOfContentEventPlayTimer : EventTimer {
  protected override void onTick(object param = null) {
    var evt = ServiceManager.SocialEventsManager.GetActiveEvent<EndOfContentEvent>();
    if (evt != null) {
      var left = evt.PlayTimeLeft();
      setTimerLabel(left);
    }
  }
}
