/*
 * Sets the safari game state, then after 0.1 seconds pushes the safari park menu and exits.
 */
using UnityEngine;

public class ActionIntroSafari : FSMBase
{
	public override void OnEnter()
	{
		base.OnEnter();
		GameManager.State = GameState.SAFARI;
			
		LeanTween.delayedCall_NoObject( .1f, () =>
		{
			MenuManager.PushMenu( "SafariParkMenu", true );		
			ExitState();
		} );
	}
}
