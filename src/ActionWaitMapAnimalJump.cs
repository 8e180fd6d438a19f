/*
 * Waits for the local player's map animal to come back on screen. It exits at once when there is
 * no local player, the animal is not off screen, or the jump comes from the board while the camera
 * is parked. Otherwise it exits on the animal-ready event, when the animal returns on screen, or
 * after a two-second timeout.
 */
using UnityEngine;

public class ActionWaitMapAnimalJump : FSMBase
{
    private bool _fromBoard;
    private float EnterTime;
    /// <summary>
    /// Seconds after entry before OnUpdate stops waiting; for example, entered at 10.0, it exits
    /// once Time.time passes 12.0.
    /// </summary>
    private const float TIMEOUT = 2.0f;

    public ActionWaitMapAnimalJump( bool fromBoard = false )
    {
        _fromBoard = fromBoard;
    }

	public override void OnEnter()
	{
        EnterTime = Time.time;
        if ( PlayerManager.LocalPlayer != null && PlayerManager.LocalPlayer.IsMapAnimalOffScreen )
        {
            if ( _fromBoard && CameraManager.IsParked )
            {
                // We jump from in the UI, not on the map so no need to wait
                ExitState();
            }
            else
            {
                WorldEventManager.RegisterForEvent( WorldEventType.ANIMAL_READY_FOR_UPDATE, OnReady );
            }
        }
        else
        {
            ExitState();
        }
	}

    public override void OnUpdate()
    {
        if ( !PlayerManager.LocalPlayer.IsMapAnimalOffScreen || Time.time > EnterTime + TIMEOUT )
        {
            OnReady( null );
        }
    }

    /// <summary>
    /// Shared by the event and by both OnUpdate exit conditions, so every path unregisters the same
    /// listener before exiting.
    /// </summary>
    private void OnReady( object param = null )
    {
        WorldEventManager.UnRegisterForEvent( WorldEventType.ANIMAL_READY_FOR_UPDATE, OnReady );
        ExitState();
    }

    public override void OnExit()
    {
        WorldEventManager.UnRegisterForEvent( WorldEventType.ANIMAL_READY_FOR_UPDATE, OnReady );
        base.OnExit();
    }
}
