/*
 * Waits until the named tutorial is completed. It exits at once if the player state already marks
 * it done; otherwise it listens for tutorial-completed events and exits only when the event's name
 * matches. OnExit removes the listener.
 */
using UnityEngine;

public class ActionWaitFTUE : FSMBase
{
    private string _ftueName;

    public ActionWaitFTUE(string ftueName)
    {
        _ftueName = ftueName;
    }

    public override void OnEnter()
    {
        if (!PlayerState.IsTutorialCompleted(_ftueName))
        {
            WorldEventManager.RegisterForEvent(WorldEventType.TUTORIAL_COMPLETED, tutorialComplete);
        }
        else
        {
            ExitState();
        }
    }

    void tutorialComplete(object param)
    {
        // The event parameter is cast to string, so it must carry the completed tutorial's name.
        string x = (string)param;

        if (x == _ftueName)
        {
            ExitState();
        }
    }

    public override void OnExit()
    {
        WorldEventManager.UnRegisterForEvent(WorldEventType.TUTORIAL_COMPLETED, tutorialComplete);
        base.OnExit();
    }
}
