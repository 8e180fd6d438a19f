/*
 * Moves the camera to the current park's spline position when the park can be played from and its
 * data loads. It queues cloud removal to run after this state, plus the park text and safari
 * dialogs when showText is set. If either check fails, it exits at once.
 */
using UnityEngine;

public class ActionSetPark : FSMBase
{
    bool _showText;

    public ActionSetPark(bool showText) {
        _showText = showText;
    }

    public override void OnEnter()
    {
        if(GameManager.CanPlayFromPark())
        {
            if(SafariManager.SetCurrentParkData())
            {
                _myFSM.Chain(new ActionRemoveParkClouds());
                if(_showText)
                {
                    _myFSM.Chain(new ActionParkText());
                    _myFSM.Chain(new ActionQueueSafariDialogs(true));
                }
                // The follow-up actions are pushed before the camera move starts, and this state
                // exits only when that move completes.
                _myFSM.PushChainNext();
    
                CameraManager.MoveToSplinePosition(SafariManager.CurrentData.SplineOffset, CameraManager.MovementType.OFF_SPLINE, false, LeanTweenType.easeInOutCubic, ExitState, false);       
            }
            else
            {
                // No safari data loaded
                ExitState();
            }
        }
        else
        {
            // Can't play. (Probably at eoc)
            ExitState();
        }
    }
}
