/*
 * Opening locks the camera and switches to the WARNING state, remembering the earlier one;
 * pressing closes the menu, queues the end-of-content actions, unlocks the camera and restores
 * that state.
 */
using UnityEngine;

public class EndOfContentMenuController : BaseMenuController
{
	private GameState _oldState;
	
	protected override void Start()
	{
		base.Start();
		
		CameraManager.Lock(true);
		
		_oldState = GameManager.State;
		GameManager.State = GameState.WARNING;
	}
	
	public void OnPressed()
	{
		OnClosePressed(gameObject);
		GameManager.ActionFSM.Chain(new ActionEndOfContentCheck());
		GameManager.ActionFSM.Chain(new ActionMapReady());
		GameManager.ActionFSM.PushChain(true);
		
		CameraManager.Lock(false);
		GameManager.State = _oldState;
	}
}
