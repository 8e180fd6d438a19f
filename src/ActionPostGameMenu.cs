/*
 * Opens the post-game menu only after a won game with the post screen due. It covers the board
 * first and opens the menu inside the cover callback. Otherwise, or if the menu or its controller
 * is missing, it exits.
 */
using UnityEngine;

public class ActionPostGameMenu : ActionMenu
{
	public ActionPostGameMenu()
		: base("PostgameMenu", GameStateGroup.BOARD)
	{
	}

	public override void OnEnter()
	{
		if (GameManager.PostGameInfo.showPost && GameManager.PostGameInfo.wonGame)
		{
			// base.OnEnter is deferred until the cover effect calls back, so the menu appears only
			// once the board is covered.
			BoardRevealEffect.DoCover(delegate
			{
				base.OnEnter();
				if (_menuGO != null)
				{
					PostgameMenuController component = _menuGO.GetComponent<PostgameMenuController>();
					if (component != null)
					{
						component.Init();
					}
					else
					{
						ExitState();
					}
				}
				else
				{
					Log.Warning(this, "Post game menu not found.");
					ExitState();
				}
			});
		}
		else
		{
			ExitState();
		}
	}
}
