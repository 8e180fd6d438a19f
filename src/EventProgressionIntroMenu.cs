/*
 * Shows a countdown for the active progression event while the game is in the WARNING state; each
 * TICK refreshes the label, and DismissPanel unregisters, restores WORLD and pops the menu.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class EventProgressionIntroMenu : MonoBehaviour 
{
	public Text TimerLabel;

	void Start()
	{
		GameManager.State = GameState.WARNING;

		WorldEventManager.RegisterForEvent(WorldEventType.TICK, onTick);

		// Fills the label immediately instead of waiting for the first tick.
		onTick();
	}

	// Update while on screen
	void onTick(object param = null)
	{
		ProgressionEvent pEvent = ServiceManager.SocialEventsManager.GetActiveProgressionEvent();
		if (pEvent != null)
		{
			TimeSpan timespan = pEvent.TimeLeft();
			setTimerLabel(timespan);
		}
	}
	void setTimerLabel(TimeSpan timespan)
	{
		if (TimerLabel != null)
		{ 
			TimerLabel.text = Util.GetTimerString(timespan);
		}
	}

	public void DismissPanel()
	{
		WorldEventManager.UnRegisterForEvent(WorldEventType.TICK, onTick);

		GameManager.State = GameState.WORLD;

		MenuManager.PopMenu(this.gameObject, 0.5f, true);
	}
}
