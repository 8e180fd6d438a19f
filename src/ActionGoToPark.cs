/// <summary>
/// Brings the camera back to the safari park, optionally setting the HUD to TOP first; an
/// off-spline camera moves out at the configured locator speed and exits on completion, whether or
/// not it is parked, and a parked on-spline camera exits at once.
/// </summary>
public class ActionGoToPark : FSMBase
{
    private bool _waitForPark;
    private bool _showHUD = true;

    public ActionGoToPark(bool wait = true, bool showHUD = true)
    {
        _waitForPark = wait;
        _showHUD = showHUD;
    }

    public override void OnEnter()
    {
        if (_showHUD)
        {
            GameManager.HUDState = HUDState.TOP;
        }

        if (!CameraManager.IsParked)
        {
            if (!CameraManager.OnSpline)
            {
                CameraManager.MoveOut(GameConfig.instance.Cam.CameraLocatorSpeed, ExitState, LeanTweenType.easeInOutQuad);
            }
            else if (_waitForPark)
            {
                CameraManager.MoveToSafariPark(PRTransform.identity, ExitState);
            }
            else
            {
                // Without wait, the park move starts and the state exits at once while the move is
                // still running.
                CameraManager.MoveToSafariPark(PRTransform.identity, null);
                ExitState();
            }
        }
        else if (!CameraManager.OnSpline)
        {
            CameraManager.MoveOut(GameConfig.instance.Cam.CameraLocatorSpeed, ExitState, LeanTweenType.easeInOutQuad);
        }
        else
        {
            ExitState();
        }
    }
}
