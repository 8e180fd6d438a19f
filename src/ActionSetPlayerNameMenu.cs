/// <summary>
/// Prompts for a player name only when none is set, soak is off, and jamming or joining a clan is
/// allowed; otherwise it exits.
/// </summary>
public class ActionSetPlayerNameMenu : ActionMenu
{
	public ActionSetPlayerNameMenu()
		: base("NameEnterMenu", GameStateGroup.WORLD)
	{
	}

	public override void OnEnter()
	{
		if (!PlayerState.IsPlayersNameSet() && !GameManager.SoakActive && (GameManager.CanJam || GameManager.CanJoinClan))
		{
			base.OnEnter();
		}
		else
		{
			ExitState();
		}
	}
}
