/// <summary>
/// Opens the pre-game menu for a level with the HUD hidden and records whether play was pressed.
/// OnExit branches on that flag. Closing without play chains states that restore the full HUD and
/// the world game state, and deselects the node. Pressing play keeps the HUD hidden and pops every
/// state. The play handler is unregistered at the end.
/// </summary>
public class ActionPreGameMenu : ActionMenu
{
	private int _levelToPlay;

	private bool _playPressed;

	private PregameMenuController _controller;

	private bool _canClose = true;

	public ActionPreGameMenu(int level, bool canClose = true)
		: base("PregameMenuNew", GameStateGroup.WORLD)
	{
		_levelToPlay = level;
		_canClose = canClose;
	}

	public override void OnEnter()
	{
		base.OnEnter();
		if (_menuGO != null)
		{
			_controller = _menuGO.GetComponent<PregameMenuController>();
			if (_controller != null)
			{
				GameManager.HUDState = HUDState.NONE;
				_controller.Init(_levelToPlay, _canClose);
				_controller.PlayPressedEvent.Register(playPressed);
			}
		}
	}

	private void playPressed()
	{
		// Read only in OnExit to choose between returning to the world and clearing the stack.
		_playPressed = true;
	}

	public override void OnExit()
	{
		base.OnExit();
		if (!_playPressed)
		{
			GameManager.ActionFSM.Chain(new ActionSetHUDState(HUDState.ALL));
			GameManager.ActionFSM.Chain(new ActionSetGameState(GameState.WORLD));
			// The chain is pushed last, behind states already queued.
			GameManager.ActionFSM.PushChainLast();
			GameManager.SelectNode(null);
		}
		else
		{
			GameManager.HUDState = HUDState.NONE;
			GameManager.ActionFSM.PopAll();
		}
		if (_controller != null)
		{
			_controller.PlayPressedEvent.UnRegister(playPressed);
		}
	}
}
