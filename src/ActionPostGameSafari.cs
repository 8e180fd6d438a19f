/*
 * Sets the safari game state and pushes the safari park menu on entering.
 */
using UnityEngine;

public class ActionPostGameSafari : FSMBase
{
	public override void OnEnter()
	{
		base.OnEnter();
		GameManager.State = GameState.SAFARI;
		
		MenuManager.PushMenu( "SafariParkMenu", true );
	}
}
