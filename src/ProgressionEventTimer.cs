/*
 * Each tick, sets the timer label to the time left in the active progression event; with no active
 * event, the label is left unchanged.
 */
using UnityEngine;

public class ProgressionEventTimer : EventTimer {
    protected override void onTick(object param = null) {
        ProgressionEvent evt = ServiceManager.SocialEventsManager.GetActiveEvent<ProgressionEvent>();

        if (evt != null) {
            System.TimeSpan timeLeft = evt.TimeLeft();
            setTimerLabel(timeLeft);
        }
    }
}
