/// <summary>
/// Opens the named menu only while the device has a network connection. Without one, it leaves its
/// own state and then pushes an error popup with a single Okay button.
/// </summary>
public class ActionConnectionMenu : ActionMenu
{
    public ActionConnectionMenu(string menuName, GameStateGroup menuGroup = GameStateGroup.NONE) : base(menuName, menuGroup) { }

    public override void OnEnter()
    {
        if (DeviceManager.IsDeviceConnectedToNetwork)
        {
            base.OnEnter();
        }
        else
        {
            this.ExitState();
            MenuManager.PushMenuState(new ActionWarningMenu(Localizer.Key("popup_error_title"),
                                                            Localizer.Key("popup_no_connection_desc"),
                                                            WarningController.ButtonCategories.Okay));
        }
    }
}
