/*
 * Intro popup for a happy-hour lives event that shows the active HappyHourEvent's remaining time
 * on each world tick. Play and dismiss both unsubscribe and pop the menu. Play then clears the
 * action state machine and queues the pre-game step for the next level.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class EventLivesIntroMenu : MonoBehaviour {

	// ------------------------------------------- //
	// Public fields
	// ------------------------------------------- //

	public Text TimerLabel;
	
	// ------------------------------------------- //
	// Behaviour Methods
	// ------------------------------------------- //

	void Start () {
		// Register for events.
		WorldEventManager.RegisterForEvent(WorldEventType.TICK, onTick);
		
		// Update timer text
		onTick();
	}

	// ------------------------------------------- //
	// Delegates
	// ------------------------------------------- //
	
	private void onTick(object param = null){
		HappyHourEvent evt = ServiceManager.SocialEventsManager.GetActiveEvent<HappyHourEvent>() as HappyHourEvent;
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

	public void OnPlayPressed() {
		// Hide this panel.
		MenuManager.PopMenu(gameObject);
		WorldEventManager.UnRegisterForEvent(WorldEventType.TICK, onTick);

		// Takes the level after the highest one completed, clamped to 1 through MaxPlayableLevel.
		// For example, MaxLevelCompleted 0 gives 1, and a player who has finished the last level
		// stays on MaxPlayableLevel.
		int currentLevel = Mathf.Clamp(PlayerState.MaxLevelCompleted + 1, 1, GameManager.MaxPlayableLevel);
		
		if (GameManager.ActionFSM != null) {
			GameManager.ActionFSM.PopAll();
			GameManager.ActionFSM.PushNext(new ActionPreGame(currentLevel));
		}
	}
	
	public void DismissPanel() {
		// Hide this panel.
		WorldEventManager.UnRegisterForEvent(WorldEventType.TICK, onTick);
		MenuManager.PopMenu(gameObject);
	}
}
