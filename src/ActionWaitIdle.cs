/*
 * Exits on the first update in which the camera is no longer tweening.
 */
using UnityEngine;

public class ActionWaitIdle : FSMBase
{
	public override void OnUpdate()
	{
		base.OnUpdate();
		if (!CameraManager.IsTweening())
		{
			ExitState();
		}
	}
}
