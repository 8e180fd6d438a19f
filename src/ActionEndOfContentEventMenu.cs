/*
 * Opens the end-of-content pre-game menu and sets it up as info on a first visit, as the
 * leaderboard on a replay, or as the normal pre-game view.
 */
using UnityEngine;

public class ActionEndOfContentEventMenu : ActionMenu
{
	private bool _replay;
	private bool _firstTime;
	public ActionEndOfContentEventMenu(bool firstTime = false, bool replay = false) : base("EndOfContentPreGameMenu", GameStateGroup.WORLD)
	{
		_firstTime = firstTime;
		_replay = replay;
	}

	public override void OnEnter()
	{
		base.OnEnter();

		if( _menuGO != null )
		{
			EndOfContentPregame preGame = _menuGO.GetComponent<EndOfContentPregame>();
			if( preGame != null )
			{
				// firstTime wins when both flags are true.
				if( _firstTime ) { preGame.InitInfo();					}
				else if( _replay ) { preGame.InitLeaderboard(true); }
				else			   { preGame.InitPregame();				}
			}
		}
	}
}
