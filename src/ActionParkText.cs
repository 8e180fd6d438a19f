public class ActionParkText : FSMBase
{
	public override void OnEnter()
	{
		// The exit comes from the animation callback. With no status menu, the state does not exit
		// here.
		if ((bool)StatusMenu.instance)
		{
			StatusMenu.instance.AnimateWelcomeText(ExitState);
		}
	}

	public override void OnExit()
	{
		base.OnExit();
		WorldEventManager.TriggerEvent(WorldEventType.WORLD_TRANSITION_END, null);
	}
}
