/// <summary>
/// Switches worlds. Entry shows the progress bar, shuts down the current world and unloads unused
/// assets. The next update loads the new world, reinitializes the camera, announces the change and
/// refreshes the local player. A negative index, including the default -1, exits on entry.
/// </summary>
public class ActionLoadWorld : FSMBase
{
    private int worldIndexToLoad;

    public ActionLoadWorld()
    {
        worldIndexToLoad = -1;
    }

    public ActionLoadWorld(int worldIndex)
    {
        worldIndexToLoad = worldIndex;    
    }

    public override void OnEnter()
    {
        if (this.worldIndexToLoad >= 0)
        {
            ProgressBar.ForceOn();
            TrackManager.ShutdownWorld();
            GameManager.UnloadUnused();
        }
        else
        {
            this.ExitState();
        }
    }

    public override void OnUpdate()
    {
        if (!TrackManager.LoadWorld(this.worldIndexToLoad))
        {
            // A failed load is only logged; the camera setup and events still run.
            Log.Error(this, "Failed to load world index: " + this.worldIndexToLoad);
        }

        CameraManager.Init();
        WorldEventManager.TriggerEvent(WorldEventType.WORLD_STATE_CHANGED, null);
        
        if (PlayerManager.Initialized)
        {
            PlayerManager.RefreshLocalPlayer();
            PlayerManager.OnAppFriendsUpdated();
        }

        this.ExitState();
    }

    public override void OnExit()
    {
        base.OnExit();
    }
}
