/*
 * Base badge that shows itself only while its social event is active and not yet complete, and
 * refreshes a countdown label on each world tick. Start subscribes the tick handler and sets
 * visibility, and OnDestroy removes the handler. Turning the badge on or off makes the panel
 * manager rearrange its badges, so every visibility change also changes the layout.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class EventBadgeController : MonoBehaviour {

	// ------------------------------------------- //
	// Public fields
	// ------------------------------------------- //

	public EventBadgePanelManager BadgeManager;
	public Text TimerLabel;

	// ------------------------------------------- //
	// Protected fields
	// ------------------------------------------- //

	protected SocialEvent _evt;

	// ------------------------------------------- //
	// Behaviour Methods
	// ------------------------------------------- //

	protected virtual void Start() {
		registerForEvents();
		setVisible();
	}

	protected virtual void setVisible() {
		// Nothing in this class assigns _evt, so while it is null the badge deactivates itself.
		gameObject.SetActive(_evt != null && _evt.IsActive() && !_evt.IsComplete());
	}

	protected virtual void registerForEvents() {
		WorldEventManager.RegisterForEvent(WorldEventType.TICK, onTick);
	}

	// ------------------------------------------- //
	// Delegates
	// ------------------------------------------- //

	protected virtual void onTick(object param = null) {
		if (_evt != null && _evt.IsActive()) {
			// A completed event hides the badge, but the clock check and the label update below
			// still run on this tick.
			if (_evt.IsComplete()) {
				setVisible();
			}

			_evt.ValidateClock();

			// The timer label is written only while _evt is set.
			if (_evt != null) {
				TimeSpan timeLeft = _evt.TimeLeft();
				setTimerLabel(timeLeft);
			}
		}
	}

	// ------------------------------------------- //
	// Class Methods
	// ------------------------------------------- //

	protected void setTimerLabel(TimeSpan timespan) {
		if (TimerLabel != null) {
			TimerLabel.text = Util.GetTimerString(timespan);
		}
	}

	protected virtual void onEventStatusChanged(object param = null) {
		setVisible();
	}

	public virtual void OnClick() {
	}

	// ------------------------------------------- //
	// Event handlers
	// ------------------------------------------- //

	protected virtual void OnDestroy() {
		WorldEventManager.UnRegisterForEvent(WorldEventType.TICK, onTick);
	}

	protected virtual void OnEnable() {
		// Unity calls OnEnable and OnDisable when setVisible flips SetActive, so each show or hide
		// makes the badge panel rearrange its badges.
		if (BadgeManager != null) {
			BadgeManager.ArrangeBadges();
		}
	}

	protected virtual void OnDisable() {
		if (BadgeManager != null) {
			BadgeManager.ArrangeBadges();
		}
	}
}
