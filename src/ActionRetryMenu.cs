/// <summary>
/// Opens the replay menu only after a lost game with the post screen due. It switches to the
/// content-event variant for content-event levels, and otherwise exits.
/// </summary>
public class ActionRetryMenu : ActionMenu
{
	public ActionRetryMenu()
		: base("ReplayMenu", GameStateGroup.BOARD)
	{
	}

	public override void OnEnter()
	{
		if (GameManager.PostGameInfo.showPost && !GameManager.PostGameInfo.wonGame)
		{
			if (GameManager.IsContentEventLevel(GameManager.PostGameInfo.level))
			{
				// The name is swapped before base.OnEnter is called below.
				_menuName = "ReplayContentEventMenu";
			}
			base.OnEnter();
		}
		else
		{
			ExitState();
		}
	}
}
