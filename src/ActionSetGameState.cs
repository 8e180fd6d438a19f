/// <summary>
/// Sets the global game state to the value given at construction and exits at once. When that state
/// is WORLD, it also force-unlocks the camera.
/// </summary>
public class ActionSetGameState : FSMBase
{
	GameState _state;
	
	public ActionSetGameState( GameState state )
	{
		_state = state;
	}
	
	public override void OnEnter()
	{
		GameManager.State = _state;
		
		if( _state == GameState.WORLD )
		{
			CameraManager.Lock(false);	// Force unlock
		}
		
		ExitState();			
	}
}
