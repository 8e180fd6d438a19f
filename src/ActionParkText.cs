public class ActionParkText : FSMBase
{
	public override void OnEnter()
	{
		// The exit comes from the animation callback. With no status menu, the state exits at once.
		if ((bool)StatusMenu.instance)
		{
			StatusMenu.instance.AnimateWelcomeText(ExitState);
		}
		else
		{
			ExitState();
		}
	}

	public override void OnExit()
	{
		base.OnExit();
		WorldEventManager.TriggerEvent(WorldEventType.WORLD_TRANSITION_END, null);
	}
}
