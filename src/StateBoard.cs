/*
 * Game-board state that starts a level and, on exit, returns the camera to the map. Each update it
 * waits until the game manager has no pending action. Then, once only, it sets the board state,
 * blurs the main scene and, a tenth of a second later, pushes a load action for the named or
 * numbered level. RequestExit shuts the board down and removes the blur. When the blur change is
 * reported, it moves the camera out, or skips straight on for an infinite path level, then exits.
 * OnExit restores update frequency, resets the desperation and replay flags and cancels pending
 * camera callbacks.
 */
using UnityEngine;
using LANVANIA;
using gs;

public class StateBoard : FSMBase
{
	/// <summary>
	/// Cleared on the first update that starts the load, so the load is started only once.
	/// </summary>
	private bool WaitingToEnter = true;
	/// <summary>
	/// Defaults to 1 when built without arguments; ignored when LevelName is set.
	/// </summary>
	private int LevelToLoad = 1;
    /// <summary>
    /// A non-empty name takes priority over LevelToLoad in OnUpdate.
    /// </summary>
    private string LevelName = string.Empty;
	
#region Construction
	public StateBoard()
	{
	}

	public StateBoard( int level )
	{
		LevelToLoad = level;
	}

    public StateBoard(string levelName)
    {
        LevelName = levelName;
    }

#endregion

	public override void OnEnter()
	{
		// Resetting the warping effect, to be sure its solid green
		if (ParticleManager.instance != null)
			ParticleManager.instance.PreloadEffects();
	}
	
	public override void OnUpdate()
	{
		if( WaitingToEnter && !GameManager.HasAction() )
		{
            // The named branch loads by name and sets the HUD to none. The numbered branch reports
            // the load start to analytics and stores the level as the selected level.
            if (!string.IsNullOrEmpty(LevelName))
			{
				WaitingToEnter = false;
				
				if (ParticleManager.instance != null)
					ParticleManager.instance.ResetWarpEffect();
				
				PlayerState.UseSlowUpdateFrequency( true );
				GameManager.State = GameState.BOARD;
				GameManager.HUDState = HUDState.NONE;	// Start at nothing for all states
				// Disable the main scene
				CameraEffects.ShowBlur(true);
				LeanTween.delayedCall_NoObject(0.1f, () => {GameManager.ActionFSM.PushState( new ActionLoadBoardLevel(LevelName), true );} );
                // flag to tell AssetManager to clone assets from other AssetBundles
                PlayerState.IsWinStreakGameInProgress = true;
			}
			else
			{
				WaitingToEnter = false;
				
				if (ParticleManager.instance != null)
					ParticleManager.instance.ResetWarpEffect();
				
				PlayerState.UseSlowUpdateFrequency( true );
				
				ServiceManager.Analytics.AppItemLoadStart( LevelToLoad );
				GameManager.State = GameState.BOARD;
				// Disable the main scene
				CameraEffects.ShowBlur(true);
				LeanTween.delayedCall_NoObject(0.1f, () => {
					// The numbered branch passes no level to the load action, so SelectedLevel is
					// set right before it is pushed.
					GameManager.SelectedLevel = LevelToLoad;
					GameManager.ActionFSM.PushState( new ActionLoadBoardLevel(), true );
				} );
                // flag to tell AssetManager to clone assets from other AssetBundles
                PlayerState.IsWinStreakGameInProgress = true;
			}
		}
	}

	public override void RequestExit()
	{
		base.RequestExit();
		
		GameManager.ShutdownBoard( false );
		
		// Registered before the blur is turned off, so the change from that call reaches
		// onChangeBlur.
		CameraEffects.EffectChangedEvent.Register(onChangeBlur);
		CameraEffects.ShowBlur( false );
		PlayerManager.ShowPlayers( true );
	}
	
	
	void onChangeBlur()
	{
		// Unregisters at once so later effect changes don't run the exit path again.
		CameraEffects.EffectChangedEvent.UnRegister(onChangeBlur);
		
		// If its an infinite path level, hijack this
		if (GameManager.PostGameInfo.infinitePath)
		{
			OnCameraMoveOutComplete();
		}
		else
		{
			// Move-out time comes from config; OnCameraMoveOutComplete runs when the move
			// finishes.
			CameraManager.MoveOut(GameConfig.instance.Cam.MoveOutTime, OnCameraMoveOutComplete, LeanTweenType.easeInOutCubic);
		}
	}
	
    void OnCameraMoveOutComplete()
    {
        CameraManager.Lock(false);  // Force unlock
        TrackManager.ShowMapNodeUI(true);
        GameManager.SelectNode( null );
        ExitState();
    }

	public override void OnExit()
	{
		PlayerState.UseSlowUpdateFrequency( false );
		DesperationManager.Reset();
		GameManager.IsReplay = false;
		// Cancels any pending camera move callback when the state ends.
		CameraManager.CancelMoveCallback();
		base.OnExit();
	}
}
