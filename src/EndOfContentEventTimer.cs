/*
 * Each tick shows the active event's full time left. With no active event, the label is left
 * unchanged.
 */
using gs;
using UnityEngine;

public class EndOfContentEventTimer : EventTimer {
  protected override void onTick(object param = null) {
    var evt = ServiceManager.SocialEventsManager.GetActiveEvent<EndOfContentEvent>();
    if (evt != null) {
      var left = evt.TimeLeft();
      setTimerLabel(left);
    }
  }
}
