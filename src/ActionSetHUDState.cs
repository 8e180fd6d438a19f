/// <summary>
/// Applies the HUD state given at construction, except while the game is on the title screen, then
/// exits immediately.
/// </summary>
public class ActionSetHUDState : FSMBase
{
	public HUDState state;
	
	public ActionSetHUDState( HUDState newState )
	{
		state = newState;
	}
	
	public override void OnEnter()
	{
		if( GameManager.State != GameState.TITLE )
			GameManager.HUDState = state;
		
		ExitState();
	}
}
