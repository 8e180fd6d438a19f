/// <summary>
/// Fires one attribution event type once per player. The constructor subscribes to the game or
/// service event that can satisfy the type, and each notification re-checks the type's condition.
/// When the condition holds and PlayerState has no fired flag for the type, it fires the event,
/// sets the flag, unsubscribes and asks the attribution service to drop the tracker. Register and
/// Unregister use the same type-to-event mapping, which must stay in step so that unsubscribing
/// removes the same handler.
/// </summary>
public class AttributionEventTracker
{
	public readonly AttributionEventType EventType;

	public AttributionEventTracker(AttributionEventType eventType)
	{
		EventType = eventType;
		RegisterForFireCheckEvent();
	}

	public void RegisterForFireCheckEvent()
	{
		switch (EventType)
		{
			// Entrance and Signup_2 both wait on board start, but test different level thresholds
			// in hasConditionBeenMet.
			case AttributionEventType.Entrance:
			case AttributionEventType.Signup_2:
				WorldEventManager.RegisterForEvent(WorldEventType.BOARD_START, onEventFireCheck);
				break;

			case AttributionEventType.Tutorial_Complete:
				WorldEventManager.RegisterForEvent(WorldEventType.TUTORIAL_COMPLETED, onEventFireCheck);
				break;

			case AttributionEventType.Signup:
				WorldEventManager.RegisterForEvent(WorldEventType.PLAYER_MAX_LEVEL_CHANGED, onEventFireCheck);
				break;

			case AttributionEventType.Social:
				ServiceManager.SocialLogin.LoginStatusChangedEvent.Register(onEventFireCheckNoParam);
				break;

			// Sale types have no extra condition, so they fire on the first purchase report the
			// tracker receives.
			case AttributionEventType.Sale:
			case AttributionEventType.Sale_Value:
				ServiceManager.AttributionService.OnPurchaseReported.Register(onEventFireCheckNoParam);
				break;

			default:
				Log.Warning(this, string.Format("Unknown AttributionEventType '{0}'", EventType));
				break;
		}
	}

	public void UnregisterForFireCheckEvent()
	{
		switch (EventType)
		{
			case AttributionEventType.Entrance:
			case AttributionEventType.Signup_2:
				WorldEventManager.UnRegisterForEvent(WorldEventType.BOARD_START, onEventFireCheck);
				break;

			case AttributionEventType.Tutorial_Complete:
				WorldEventManager.UnRegisterForEvent(WorldEventType.TUTORIAL_COMPLETED, onEventFireCheck);
				break;

			case AttributionEventType.Signup:
				WorldEventManager.UnRegisterForEvent(WorldEventType.PLAYER_MAX_LEVEL_CHANGED, onEventFireCheck);
				break;

			case AttributionEventType.Social:
				ServiceManager.SocialLogin.LoginStatusChangedEvent.UnRegister(onEventFireCheckNoParam);
				break;

			case AttributionEventType.Sale:
			case AttributionEventType.Sale_Value:
				ServiceManager.AttributionService.OnPurchaseReported.UnRegister(onEventFireCheckNoParam);
				break;

			default:
				Log.Warning(this, string.Format("Unknown AttributionEventType '{0}'", EventType));
				break;
		}
	}

	private bool hasConditionBeenMet()
	{
		// Types without a case stay false, so an unknown type never fires.
		bool conditionsAreMet = false;
		switch (EventType)
		{
			case AttributionEventType.Entrance:
				conditionsAreMet = PlayerState.CurrentLevel >= GameConfig.instance.Attribution.EntranceLevel;
				break;

			case AttributionEventType.Tutorial_Complete:
				conditionsAreMet = PlayerState.IsTutorialCompleted("GameIntro-18Before");
				break;

			case AttributionEventType.Signup:
				conditionsAreMet = PlayerState.MaxLevelCompleted >= GameConfig.instance.Attribution.FinalTutorialLevel;
				break;

			case AttributionEventType.Signup_2:
				conditionsAreMet = PlayerState.MaxLevelCompleted >= GameConfig.instance.Attribution.DayOneMediaLevel;
				break;

			case AttributionEventType.Social:
				conditionsAreMet = ServiceManager.SocialLogin.IsLoggedIn;
				break;

			case AttributionEventType.Sale:
			case AttributionEventType.Sale_Value:
				conditionsAreMet = true;
				break;
			
			default:
				Log.Warning(this, string.Format("Unknown AttributionEventType '{0}'", EventType));
				break;
		}
		return conditionsAreMet;
	}

	private void onEventFireCheck(object param = null)
	{
		// The persisted flag stops a second fire across sessions, even if a new tracker for the
		// same type is created.
		if (hasConditionBeenMet() && !PlayerState.HasFiredAttributionEvent(EventType))
		{
			string eventData = GetEventValueString();
			ServiceManager.AttributionService.FireEvent(EventType, eventData);
			PlayerState.FlagAttributionEventAsFired(EventType);
			// Unsubscribing before removal keeps the event sources from calling a tracker the
			// service has dropped.
			UnregisterForFireCheckEvent();
			ServiceManager.AttributionService.RemoveTracker(this);
		}
	}

	/// <summary>
	/// Adapts parameterless service events to the shared check handler.
	/// </summary>
	private void onEventFireCheckNoParam()
	{
		onEventFireCheck();
	}

	private string GetEventValueString()
	{
		string eventDataString = string.Empty;
		return eventDataString;
	}
}
