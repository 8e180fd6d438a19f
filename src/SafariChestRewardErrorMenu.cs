using System;
using UnityEngine;
using UnityEngine.UI;

public class SafariChestRewardErrorMenu : MonoBehaviour {

	public Text TimerLabel;

	private ParkReward _parkReward;
	private GameState _lastState;

	public void Init(ParkReward reward)
	{
		_parkReward = reward;

		// The state it covers (the park screen's) comes back on close, as the reminder popups do.
		_lastState = GameManager.State;
		GameManager.State = GameState.WARNING;

		WorldEventManager.RegisterForEvent( WorldEventType.TICK, onTick);

		// Calling at once fills the label before the first tick, and closes right away if the
		// chest is already available.
		onTick(null);
	}

	private void onTick(System.Object param)
	{
		if( TimerLabel != null && _parkReward != null)
		{
			// If the chest becomes available while we're in the error screen
			// immediately kick the user back using the escape key function
			if( _parkReward.IsAvailable )
			{
				ClosePressed();
			}
			else if(TimerLabel != null)
			{
				// Seconds left until the reward time, shown as a time span. For example, 3725
				// seconds shows 01:02:05.
				TimeSpan span = TimeSpan.FromSeconds( _parkReward.GetRewardTimeUtc - Util.GetUTCSeconds() );
                TimerLabel.text = span.ToString();
			}
		}
	}

	public void ClosePressed()
	{
		// Unregistering before the pop keeps ticks from reaching this menu after it closes.
		WorldEventManager.UnRegisterForEvent( WorldEventType.TICK, onTick);
		GameManager.State = _lastState;
		
		MenuManager.PopMenu("SafariChestRewardErrorPopup", 0.1f, true);
	}
}
