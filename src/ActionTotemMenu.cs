public class ActionTotemMenu : ActionMenu
{
	public ActionTotemMenu()
		: base("TotemMenu", GameStateGroup.BOARD)
	{
	}

	public override void OnEnter()
	{
		// Shown only when totem leaderboards are enabled and a won game has post info to show.
		if (GameConfig.instance.Mode.TotemLeaderboardsEnabled && GameManager.PostGameInfo.showPost && GameManager.PostGameInfo.wonGame)
		{
			base.OnEnter();
		}
		else
		{
			ExitState();
		}
	}
}
