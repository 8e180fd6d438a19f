/// <summary>
/// Opens the progression chest popup in the world group and passes the tier given at construction
/// to its controller for display, when the menu object and component both exist.
/// </summary>
public class ActionProgressionRewardPreviewMenu : ActionMenu
{
	private PETier _tier;

	public ActionProgressionRewardPreviewMenu(PETier tier)
		: base("ProgressionChestPopup", GameStateGroup.WORLD)
	{
		_tier = tier;
	}

	public override void OnEnter()
	{
		base.OnEnter();
		if (_menuGO != null)
		{
			EventProgressionChestMenu component = _menuGO.GetComponent<EventProgressionChestMenu>();
			if (component != null)
			{
				component.InitInfo(_tier);
			}
		}
	}
}
