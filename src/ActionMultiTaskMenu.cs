/// <summary>
/// Opens the multitask menu in the world state group, except during a soak run, when the state ends
/// at once. If the menu has a MultiTaskMenu component, it sets the top HUD, fills the menu with the
/// content type's name and can start the door dialog.
/// </summary>
public class ActionMultiTaskMenu : ActionMenu
{
    private MultiTaskMenu.ContentType _type;
    private bool _playDoorDialog;

    public ActionMultiTaskMenu(MultiTaskMenu.ContentType contentType, bool playDoorDialog = false) : base("MultiTaskMenu", GameStateGroup.WORLD)
    {
        _type = contentType;
        _playDoorDialog = playDoorDialog;
    }

    public override void OnEnter()
    {
        if (GameManager.SoakActive)
        {
            this.ExitState();
        }
        else
        {
            base.OnEnter();

            if (this._menuGO != null)
            {
                MultiTaskMenu multiTaskMenu = _menuGO.GetComponent<MultiTaskMenu>();
                if (multiTaskMenu != null)
                {
                    GameManager.HUDState = HUDState.TOP;
                    multiTaskMenu.InitWithContent(_type.ToString());
                    if (_playDoorDialog) { multiTaskMenu.PlayDoorDialog(); }
                }
            }
        }
    }

    public override void OnExit()
    {
        base.OnExit();
    }
}
