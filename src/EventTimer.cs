/*
 * Subscribes a virtual onTick handler to world TICK events; subclasses override it and call
 * setTimerLabel to show a TimeSpan.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class EventTimer : MonoBehaviour
{
	public Text	TimerLabel;

	// Use this for initialization
	protected virtual void Start ()
	{
		if (TimerLabel == null)
		{
			TimerLabel = GetComponent<Text>();
		}
		WorldEventManager.RegisterForEvent(WorldEventType.TICK, onTick);
		// Runs once immediately so the label is filled before the first tick.
		onTick();
	}
	protected virtual void onTick(object param = null)
	{

	}

	protected virtual void setTimerLabel(TimeSpan timespan)
	{
		if(TimerLabel != null)
		{
			TimerLabel.text = Util.GetTimerString(timespan);
		}
	}

	protected virtual void OnDestroy()
	{
		// Removes the handler registered in Start.
		WorldEventManager.UnRegisterForEvent(WorldEventType.TICK, onTick);
	}
}
