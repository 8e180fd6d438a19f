/// <summary>
/// Watches for one attribution milestone and reports it once. The constructor subscribes right
/// away: Signup and Signup_2 listen for PLAYER_MAX_LEVEL_CHANGED, and Social listens for player
/// state changes. Nothing is checked at construction, so the first check waits for a notification.
/// Signup fires once MaxLevelCompleted reaches DayOneMediaLevel, Signup_2 once it reaches
/// FirstPinchPointLevel, and Social once the social login reports logged in. When the condition
/// holds and PlayerState has no record of the event, it is fired through AttributionService and
/// flagged in PlayerState. That flag stops a new tracker being made on later launches. The tracker
/// then unsubscribes and removes itself from the service's dictionary. Any other type, such as
/// Sale, only logs warnings and never fires.
/// </summary>
public class OneTimeAttributionEventTracker
{
    public readonly AttributionEventType EventType;

    public OneTimeAttributionEventTracker(AttributionEventType eventType)
    {
        EventType = eventType;
        RegisterForFireCheckEvent();
    }

    public void RegisterForFireCheckEvent()
    {
        switch (EventType)
        {
            case AttributionEventType.Signup_2:
                WorldEventManager.RegisterForEvent(WorldEventType.PLAYER_MAX_LEVEL_CHANGED, onEventFireCheck);
                break;
            case AttributionEventType.Signup:
                WorldEventManager.RegisterForEvent(WorldEventType.PLAYER_MAX_LEVEL_CHANGED, onEventFireCheck);
                break;
            case AttributionEventType.Social:
                PlayerState.PlayerStateChanged.Register(onEventFireCheckNoParam);
                break;
            default:
                Log.Warning(this, $"Unknown AttributionEventType '{EventType}'");
                break;
        }
    }

    public void UnregisterForFireCheckEvent()
    {
        switch (EventType)
        {
            case AttributionEventType.Signup_2:
                WorldEventManager.UnRegisterForEvent(WorldEventType.PLAYER_MAX_LEVEL_CHANGED, onEventFireCheck);
                break;
            case AttributionEventType.Signup:
                WorldEventManager.UnRegisterForEvent(WorldEventType.PLAYER_MAX_LEVEL_CHANGED, onEventFireCheck);
                break;
            case AttributionEventType.Social:
                PlayerState.PlayerStateChanged.UnRegister(onEventFireCheckNoParam);
                break;
            default:
                Log.Warning(this, $"Unknown AttributionEventType '{EventType}'");
                break;
        }
    }

    bool hasConditionBeenMet()
    {
        bool retVal = false;
        switch (EventType)
        {
            case AttributionEventType.Signup:
                retVal = PlayerState.MaxLevelCompleted >= GameConfig.instance.Attribution.DayOneMediaLevel;
                break;
            case AttributionEventType.Signup_2:
                retVal = PlayerState.MaxLevelCompleted >= GameConfig.instance.Attribution.FirstPinchPointLevel;
                break;
            case AttributionEventType.Social:
                retVal = ServiceManager.SocialLogin.IsLoggedIn;
                break;
            default:
                Log.Warning(this, $"Unknown AttributionEventType '{EventType}'");
                break;
        }
        return retVal;
    }

    void onEventFireCheck(object param = null)
    {
        if (hasConditionBeenMet() && !PlayerState.HasFiredAttributionEvent(EventType))
        {
            ServiceManager.AttributionService.FireEvent(EventType);
            PlayerState.FlagAttributionEventAsFired(EventType);
            this.UnregisterForFireCheckEvent();
            ServiceManager.AttributionService.RemoveTracker(this);
        }
    }

    void onEventFireCheckNoParam()
    {
        onEventFireCheck();
    }
}
