/*
 * Intro popup for a content event. On Start it sets the game state to WARNING, subscribes to world
 * ticks and shows the active ContentEvent's remaining time; when no such event is active the label
 * is left unchanged. Dismissing unsubscribes, pops the menu and then sends the player to the event
 * map if the event is still active.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class EventContentIntroMenu : MonoBehaviour {

	// ------------------------------------------- //
	// Public fields
	// ------------------------------------------- //

	public Text TimerLabel;

	// ------------------------------------------- //
	// Behaviour Methods
	// ------------------------------------------- //

	void Start () {
		GameManager.State = GameState.WARNING;
		// Register for events
		WorldEventManager.RegisterForEvent(WorldEventType.TICK, onTick);
		
		// Update timer text
		onTick();
	}
	
	// ------------------------------------------- //
	// Delegates
	// ------------------------------------------- //
	
	private void onTick(object param = null){
		ContentEvent evt = ServiceManager.SocialEventsManager.GetActiveEvent<ContentEvent>() as ContentEvent;
		if(evt != null){
			TimeSpan timeLeft = evt.TimeLeft();
			setTimerLabel(timeLeft);
		}
	}
	
	// ------------------------------------------- //
	// Class Methods
	// ------------------------------------------- //

	private void setTimerLabel(TimeSpan timespan) {
		if(TimerLabel != null){
			TimerLabel.text = Util.GetTimerString((TimeSpan)timespan);
		}
	}
	
	public void DismissPanel() {
		// Hide this panel.
		WorldEventManager.UnRegisterForEvent(WorldEventType.TICK, onTick);
		MenuManager.PopMenu(gameObject);

		// The event is looked up again rather than kept, so the map opens only if the event is
		// active when the panel is dismissed.
		ContentEvent evt = ServiceManager.SocialEventsManager.GetActiveEvent<ContentEvent>() as ContentEvent;
		if(evt != null){
			evt.GoToEventMap();
		}
		
	}
}
