/*
 * Exits on the first update in which the asset manager is not busy.
 */
using UnityEngine;

public class ActionWaitLoading : FSMBase
{
	public override void OnUpdate()
	{
		base.OnUpdate();
        if (!ServiceManager.AssetManager.IsBusy())
		{
			ExitState();
		}
	}
}
