/*
 * Runs the board state. It waits until the game is idle, then puts the map into board mode and
 * moves the camera in to the selected level node. When that move finishes it enables camera
 * effects and, 0.1 seconds later, pushes ActionLoadBoardLevel on the action machine. RequestExit
 * reverses this by shutting the game down and moving the camera out, and the state exits only when
 * that move completes. OnExit cancels any camera callback still pending.
 */
using UnityEngine;

public class StateGameBoard : FSMBase
{
	// Internal
	private bool WaitingToEnter = true;

	public override void OnUpdate()
	{
		base.OnUpdate();

		if ( WaitingToEnter && GameManager.IsIdle() == true )
		{
			// Cleared first so the setup runs only once for this instance, even on the path that
			// exits early.
			WaitingToEnter = false;

			var node = GameManager.SelectedNode as LevelNode;
			if ( node != null )
			{
				ServiceManager.Analytics.AppItemLoadStart( node.LevelNumber );
				MenuManager.PopMenu("PregameMenuNew", 0.5f, true);
				GameManager.State = GameState.BOARD;
				
				TrackManager.ShowMapNodeUI( false );
				CameraManager.Lock( true );
				SoundManager.PlayBoardMusic();
				PlayerManager.ShowPlayers( false );
				
				CameraManager.MoveIn(
						node.CameraView.pos,
						node.CameraView.rot,
						GameConfig.instance.Cam.MoveInTime,
						OnCameraMoveInComplete );
			}
			else
			{
				Log.Error( this, "Unable to enter board mode." );
				ExitState();
			}
		}

		CameraManager.UpdateFX();
		GameManager.CheckCleanup();
	}

	public override void RequestExit()
	{
		base.RequestExit();
		GameManager.Shutdown();
		CameraManager.EnableFX( false );
		PlayerManager.ShowPlayers( true );
		CameraManager.MoveOut( GameConfig.instance.Cam.MoveOutTime, OnCameraMoveOutComplete );
	}

	// Event Handlers
	private void OnCameraMoveInComplete()
	{
		CameraManager.EnableFX( true );
		LeanTween.delayedCall_NoObject(0.1f, _initiateLoad);
	}

	private void _initiateLoad()
	{
		GameManager.ActionFSM.PushState( new ActionLoadBoardLevel(), true );
	}

	private void OnCameraMoveOutComplete()
	{
		CameraManager.Lock( false );
		TrackManager.ShowMapNodeUI( true );
		GameManager.SelectNode( null );
		ExitState();
	}

	public override void OnExit()
	{
		GameManager.IsReplay = false;
		CameraManager.CancelMoveCallback();
		base.OnExit();
	}
}
