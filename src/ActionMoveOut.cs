/// <summary>
/// Moves the camera out at the configured locator speed, easing in and out, and exits when the move
/// finishes.
/// </summary>
public class ActionMoveOut : FSMBase
{
    public override void OnEnter()
    {
        CameraManager.MoveOut(GameConfig.instance.Cam.CameraLocatorSpeed, ExitState, LeanTweenType.easeInOutQuad);
    }
}
