/*
 * Plays the leaves-in transition and ends the state when it finishes.
 */
using System;

public class ActionLeavesIn : FSMBase
{
    public override void OnEnter()
    {
        SafariParkTransitionController.TransitionLeavesIn(new Action(this.ExitState), false, false);
    }
}
