/// <summary>
/// Opens the store in the given state group and passes the name of the menu that opened it to the
/// store controller, when the menu object and component exist.
/// </summary>
public class ActionStoreMenu : ActionMenu
{
	private string _sourceMenuName;

	public ActionStoreMenu(string sourceMenu, GameStateGroup stateGroup)
		: base("StoreMenu", stateGroup)
	{
		_sourceMenuName = sourceMenu;
	}

	public override void OnEnter()
	{
		base.OnEnter();
		if (_menuGO != null)
		{
			StoreController component = _menuGO.GetComponent<StoreController>();
			if (component != null)
			{
				component.Init(_sourceMenuName);
			}
		}
	}

	public override void OnExit()
	{
		base.OnExit();
	}
}
