/// <summary>
/// Consumes the pending out-of-life flag, clearing it first. If lives are still zero, it fires the
/// CRM "out_of_lives" trigger, which exits the state through its callback. Otherwise it exits at
/// once.
/// </summary>
public class ActionOutOfLivesEngage : FSMBase
{
	public override void OnEnter()
	{
		bool flag = false;
		if (GameManager.PendingOutOfLifeEngage)
		{
			GameManager.PendingOutOfLifeEngage = false;
			if (DeviceState.GetLives() == 0)
			{
				flag = true;
				ServiceManager.CRM.CheckTrigger("out_of_lives", ExitState);
			}
		}
		if (!flag)
		{
			ExitState();
		}
	}
}
