/*
 * After a won game, locks the camera, reveals the safari park notification and exits once its
 * configured effect time has passed. Otherwise the state exits at once.
 */
using UnityEngine;

public class ActionSafariParkNotification : FSMBase
{
	public override void OnEnter()
	{
		base.OnEnter();
		
		if ( GameManager.PostGameInfo.wonGame )
		{
			CameraManager.Lock( true );
			StatusMenu.instance.RevealSafariParkNotification();
			
			float delay = GameConfig.instance.UI.SafariParkNotificationEffectDuration;
			LeanTween.delayedCall_NoObject( delay, () =>
			{
				ExitState();
			} );
		}
		else
		{
			ExitState();
		}
	}
	
	public override void OnExit()
	{
		// Unlocks on every exit, including the lost-game path that never locked.
		CameraManager.Lock( false );
		base.OnExit();
	}
}
