/*
 * Info popup for a progression event that shows the active ProgressionEvent's countdown. Init
 * plays the sound, sets the UI camera and subscribes to ticks. DismissPanel unsubscribes, pops the
 * menu with 0.5 and true, and clears the child particle systems. PlayPressed clears the action
 * state machine, dismisses the panel, then starts the latest level.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class EventProgressionInfoMenu : MonoBehaviour {

	public Text TimerLabel;
	public Canvas MainCanvas;

	public void Init() {
		SoundManager.PlaySFX("popup_open");

		// Use the UI camera
		if (MainCanvas != null) {
			MainCanvas.worldCamera = CameraManager.GetUICamera();
		}

		// Register for events.
		WorldEventManager.RegisterForEvent(WorldEventType.TICK, onTick);
		
		// Update timer text
		onTick();
	}

	public void DismissPanel() {
		// Hide this panel.
		WorldEventManager.UnRegisterForEvent(WorldEventType.TICK, onTick);
		MenuManager.PopMenu(gameObject, 0.5f, true);

		// Clear removes the particles already alive in each child system; it does not stop the
		// systems.
		ParticleSystem[] systems = gameObject.GetComponentsInChildren<ParticleSystem>();
		if (systems != null) {
			foreach (ParticleSystem sys in systems) {
				if (sys != null) {
					sys.Clear();
				}
			}
		}
	}

	public void PlayPressed() {
		GameManager.ActionFSM.PopAll();
		DismissPanel();
		GameManager.ActionFSM.PushState(new ActionStartLatestLevel());
	}

	// ------------------------------------------- //
	// Delegates
	// ------------------------------------------- //
	
	private void onTick(object param = null){
		ProgressionEvent evt = ServiceManager.SocialEventsManager.GetActiveEvent<ProgressionEvent>() as ProgressionEvent;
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
}
