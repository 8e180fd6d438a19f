/*
 * Waits each frame until the asset manager is idle, then starts the leaves-out transition once and
 * exits when it completes.
 */
using System;

public class ActionLeavesOut : FSMBase
{
    private bool _exiting;

    public override void OnUpdate()
    {
        if (!_exiting && !ServiceManager.AssetManager.IsBusy())
        {
            _exiting = true;
            SafariParkTransitionController.TransitionLeavesOut(new Action(this.ExitState));
        }
    }
}
