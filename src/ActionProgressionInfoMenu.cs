/// <summary>
/// Opens the progression info popup in the world group and initialises its controller when both the
/// menu object and the component exist.
/// </summary>
public class ActionProgressionInfoMenu : ActionMenu
{
	public ActionProgressionInfoMenu()
		: base("ProgressionInfoPopup", GameStateGroup.WORLD)
	{
	}

	public override void OnEnter()
	{
		base.OnEnter();
		if (_menuGO != null)
		{
			EventProgressionInfoMenu component = _menuGO.GetComponent<EventProgressionInfoMenu>();
			if (component != null)
			{
				component.Init();
			}
		}
	}
}
