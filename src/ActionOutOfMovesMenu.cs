/// <summary>
/// Opens the board's out-of-moves menu and gives its controller the in-game view. If the menu
/// object or controller is missing, it exits rather than leaving the state open with nothing shown.
/// </summary>
public class ActionOutOfMovesMenu : ActionMenu
{
	private InGameView _inGameView;

	public ActionOutOfMovesMenu(InGameView inGameView)
		: base("OutOfMovesMenu", GameStateGroup.BOARD)
	{
		_inGameView = inGameView;
	}

	public override void OnEnter()
	{
		base.OnEnter();
		if (_menuGO != null)
		{
			OutOfMovesController component = _menuGO.GetComponent<OutOfMovesController>();
			if (component != null)
			{
				component.InitPanel(_inGameView);
			}
			else
			{
				ExitState();
			}
		}
		else
		{
			ExitState();
		}
	}
}
