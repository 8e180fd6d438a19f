/// <summary>
/// Initializes the player (unless play is park-only) and the camera, positions the camera, shows
/// the map UI, the world and two menus, and starts precaching, mail and social checks, then exits
/// in the same call.
/// </summary>
public class ActionInitGame : FSMBase
{
    public ActionInitGame() { }

    public override void OnEnter()
    {
        if (!GameConfig.instance.Board.PlayFromParkOnly)
        {
            PlayerManager.Init();
        }
        CameraManager.Init();

        // teleport camera to where they were last time
        if (GameManager.IsFirstRun() || GameManager.IsSoftLaunchReset() || (GameConfig.instance.Board.PlayFromParkOnly))
        {
            // Park-only play always starts at the park, even for returning players.
            CameraManager.MoveToSafariPark(PRTransform.identity, null);

        }
        else
        {
            // With MaxLevelCompleted 12, the teleport targets level 13.
            CameraManager.MoveToLevel(PlayerState.MaxLevelCompleted + 1, CameraManager.MovementType.TELEPORT, 0f, null);
        }
        TrackManager.ShowMapNodeUI(true);
        CameraEffects.ShowWorld(true);
        MenuManager.PushMenu("StatusBanner", true);
        MenuManager.PushMenu("ParkMenu", true);
        GameManager.InitPrecaching();
        ServiceManager.Mail.UpdateMail(null);
        ServiceManager.SocialService.CheckJamSocial();
        ExitState();
    }
}
