/// <summary>
/// Shows the safari notice on the status menu when it exists and soak is off, then exits.
/// </summary>
public class ActionParkNotifyCheck : FSMBase
{
	public override void OnEnter()
	{
		if (!GameManager.SoakActive && (bool)StatusMenu.instance)
		{
			StatusMenu.instance.ShowSafariNotice();
		}
		ExitState();
	}
}
