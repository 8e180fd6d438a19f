/*
 * Specialises the event badge for progression events. The active progression event is fetched into
 * _evt before the base visibility and tick logic run, and changes to that event trigger
 * onEventStatusChanged. A click shows the event intro, guarded by the status menu's
 * EventBadgePressed flag so that only one press is handled.
 */
using UnityEngine;

public class ProgressionEventBadgeController : EventBadgeController {
    protected override void setVisible() {
        _evt = ServiceManager.SocialEventsManager.GetActiveEvent<ProgressionEvent>();
        base.setVisible();
    }

    protected override void registerForEvents() {
        WorldEventManager.RegisterForEvent(WorldEventType.PROGRESSION_EVENT_CHANGED, onEventStatusChanged);
        base.registerForEvents();
    }

    protected override void onTick(object param = null) {
        _evt = ServiceManager.SocialEventsManager.GetActiveEvent<ProgressionEvent>();
        base.onTick();
    }

    public override void OnClick() {
        if (StatusMenu.instance != null && !StatusMenu.instance.EventBadgePressed) {
            StatusMenu.instance.EventBadgePressed = true;
            ProgressionEvent evt = ServiceManager.SocialEventsManager.GetActiveEvent<ProgressionEvent>();

            if (evt != null) {
                evt.ShowIntro(false);
            }
        }
    }

    /// <summary>
    /// Drops the subscription added in registerForEvents before the base teardown runs.
    /// </summary>
    protected override void OnDestroy() {
        WorldEventManager.UnRegisterForEvent(WorldEventType.PROGRESSION_EVENT_CHANGED, onEventStatusChanged);

        base.OnDestroy();
    }
}
