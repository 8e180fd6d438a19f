/// <summary>
/// Tells the game manager the world state changed, then exits at once.
/// </summary>
public class ActionNotify : FSMBase
{
	public override void OnEnter()
	{
		GameManager.NotifyWorldStateChanged();
		ExitState();
	}
}
