/*
 * Plays the opening camera move and exits the state when it ends. A level above 1 starts the
 * camera at that level and flies it back to level 1. Otherwise the camera teleports to a
 * configured pose and moves to a fixed one.
 */
using UnityEngine;

public class ActionIntroCamera : FSMBase
{
	public override void OnEnter()
	{
		base.OnEnter();

		var endFOV    = GameConfig.instance.Cam.IntroEndFOV;
		var duration  = GameConfig.instance.Cam.IntroTime;
		var level     = GameConfig.instance.Cam.IntroLevelStart;
		const float delay = 0.5f;

		if ( level > 1 )
		{
			CameraManager.MoveToLevel( level );
			LeanTween.delayedCall_NoObject( delay, () =>
			{
				CameraManager.AnimateFOV( endFOV, duration );
				CameraManager.MoveToLevel( 1, CameraManager.MovementType.OFF_SPLINE, duration );
			} );
		}
		else
		{			
			var pos    = GameConfig.instance.Cam.IntroStartPos;
			var rot    = GameConfig.instance.Cam.IntroStartRot;
			CameraManager.TeleportTo( pos, Quaternion.Euler( rot ) );
			LeanTween.delayedCall_NoObject( delay, () =>
			{
				var endPos = new Vector3( 0, 14, 22 );
				var endRot = Quaternion.Euler( 23, 180, 0 );
				CameraManager.MoveTo( endPos, endRot, duration );
			} );
		}

		// The exit waits for the 0.5 s delay plus the move, so an IntroTime of 3 ends the state at
		// 3.5 s.
		LeanTween.delayedCall_NoObject( duration + delay, ExitState );
	}
}
