/*
 * Each tick shows the time remaining until the start cutoff, StartGameBuffer seconds before the
 * event ends.
 */
using gs;

public class EndOfContentEventStartTimer : EventTimer {
  protected override void onTick(object param = null) {
    var evt = ServiceManager.SocialEventsManager.GetActiveEvent<EndOfContentEvent>();
    if (evt != null) {
      var left = evt.StartTimeLeft();
      setTimerLabel(left);
    }
  }
}
