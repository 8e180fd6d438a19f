/// <summary>
/// Starts the track's cloud reveal and leaves this state only when the reveal's completion callback
/// fires.
/// </summary>
public class ActionCloudRevealNodes : FSMBase
{
    public override void OnEnter() {
        TrackManager.UpdateCloudReveal(OnUpdateFinished);
    }

    public void OnUpdateFinished() {
        ExitState();
    }
}
