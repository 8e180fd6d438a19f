using UnityEngine;

public class ActionPostGameSafari : FSMBase
{
	public override void OnEnter( FSM inFSM )
	{
		base.OnEnter( inFSM );
		GameManager.State = GameState.SAFARI;
		
		// Never calls ExitState, so this state stays active until something else removes it.
		MenuManager.PushMenu( "SafariParkMenu", true );
	}
}
