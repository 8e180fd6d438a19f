/// <summary>
/// Computes a two-bit completion status for the current safari world. Bit 1 is set when the max
/// completed level reaches the world's last level, and bit 2 when the park data reports itself
/// complete. The value is stored per world under the world name plus "_pcsk", and the state acts
/// only when it differs from the stored value. A new status of 1 pushes the task menu, and 2 pushes
/// a congratulation warning. 0 and 3 are only stored. The state exits in every case.
/// </summary>
public class ActionParkCheckCompleteStatus : FSMBase
{
	private const int STATUS_NONE_COMPLETE = 0;

	private const int STATUS_LEVELS_COMPLETE = 1;

	private const int STATUS_PARK_COMPLETE = 2;

	private const int STATUS_ALL_COMPLETE = 3;

	private const string PARK_COMPLETE_STATUS_KEY = "_pcsk";

	public override void OnEnter()
	{
		if (!GameManager.SoakActive && SafariManager.CurrentData != null)
		{
			// Example: all levels done but park not complete gives 1; both gives 1|2 = 3, which
			// shows nothing.
			int num = 0;
			if (PlayerState.MaxLevelCompleted >= SafariManager.CurrentData.LastLevel)
			{
				num |= 1;
			}
			if (SafariManager.CurrentData != null && SafariManager.CurrentData.IsComplete())
			{
				num |= 2;
			}
			string key = SafariManager.CurrentData.Name + "_pcsk";
			if (PlayerState.GetInt(key) != num)
			{
				PlayerState.SetValue(key, num);
				if (num == 1)
				{
					// Skips the push when a task menu is already on the stack, so two are never
					// queued here.
					if (!GameManager.ActionFSM.ContainsStateInStack(typeof(ActionMultiTaskMenu).Name))
					{
						GameManager.ActionFSM.PushNext(new ActionMultiTaskMenu(MultiTaskMenu.ContentType.TASKS, true));
					}
				}
				else if (num == 2)
				{
					GameManager.ActionFSM.PushNext(new ActionWarningMenu("Congrats!", "You have completed the park for this world. Finish completing all levels to continue!"));
				}
			}
		}
		ExitState();
	}

	private static void allAccept()
	{
		int index = SafariManager.GetWorldIndex(SafariManager.CurrentData.Name) + 1;
		GameManager.ActionFSM.PopAll();
		GameManager.ActionFSM.Chain(new ActionDoorIn(index));
		GameManager.ActionFSM.Chain(new ActionLoadWorld(index));
		GameManager.ActionFSM.Chain(new ActionWaitLoading());
		GameManager.ActionFSM.Chain(new ActionDoorOut(true));
		GameManager.ActionFSM.Chain(new ActionParkText());
		GameManager.ActionFSM.Chain(new ActionQueueSafariDialogs(true));
		GameManager.ActionFSM.Chain(new ActionSetGameState(GameState.WORLD));
		GameManager.ActionFSM.Chain(new ActionSetHUDState(HUDState.ALL));
		GameManager.ActionFSM.Chain(new ActionParkNotifyCheck());
		GameManager.ActionFSM.PushChain(true);
	}
}
