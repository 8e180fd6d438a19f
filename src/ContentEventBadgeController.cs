using UnityEngine;

/// <summary>
/// Badge for the active content event that is shown only in the game state set in MyMenuState. When
/// MyMenuState is CONTENT_EVENT the badge stays visible even without an event; otherwise it hides
/// once no event is active. Each tick updates the timer from the event's remaining time. A
/// game-state change shows the badge only if the event is active and not yet complete.
/// </summary>
public class ContentEventBadgeController : EventBadgeController
{
	public GameState MyMenuState;

	protected override void setVisible()
	{
		if(MyMenuState == GameState.CONTENT_EVENT)
		{
			gameObject.SetActive(true);
		}
		else
		{
			_evt = ServiceManager.SocialEventsManager.GetActiveEvent<ContentEvent>();
			base.setVisible();
		}		
	}
	
	protected override void registerForEvents()
	{
		WorldEventManager.RegisterForEvent(WorldEventType.GAME_STATE_CHANGED, onMenuStateChange);
		WorldEventManager.RegisterForEvent(WorldEventType.CONTENT_EVENT_CHANGED, onEventStatusChanged);
		base.registerForEvents();
	}

	protected override void onTick(object param = null)
	{
		ContentEvent evt = ServiceManager.SocialEventsManager.GetActiveEvent<ContentEvent>();
		if(evt != null)
		{
			var remaining = evt.TimeLeft();
			setTimerLabel(remaining);
		}
		else if(MyMenuState != GameState.CONTENT_EVENT)
		{
			gameObject.SetActive(false);
		}
	}
	
	private void onMenuStateChange(object param = null)
	{
		if(MyMenuState == GameManager.State)
		{
			ContentEvent evt = ServiceManager.SocialEventsManager.GetActiveEvent<ContentEvent>();
			if(evt != null)
			{
				// With no event here, the badge keeps whatever visibility it had.
				gameObject.SetActive(evt.IsActive() && !evt.IsComplete());
			}
		}
		else
		{
			gameObject.SetActive(false);
		}
	}

	public override void OnClick()
	{
		if (StatusMenu.instance != null && !StatusMenu.instance.EventBadgePressed)
		{
			StatusMenu.instance.EventBadgePressed = true;
			// If the event menu is already open, the badge closes it instead of opening the event
			// map.
			if(ContentEventMenuController.instance != null)
			{
				ContentEventMenuController.instance.CloseButtonPressed();
			}
			else
			{
				ContentEvent evt = ServiceManager.SocialEventsManager.GetActiveEvent<ContentEvent>();
				if(evt != null)
				{
					evt.GoToEventMap();
				}
			}
		}
	}

	protected override void OnDestroy()
	{
		WorldEventManager.UnRegisterForEvent(WorldEventType.GAME_STATE_CHANGED, onMenuStateChange);
		WorldEventManager.UnRegisterForEvent(WorldEventType.CONTENT_EVENT_CHANGED, onEventStatusChanged);
		WorldEventManager.UnRegisterForEvent(WorldEventType.TICK, onTick);
	}
}
