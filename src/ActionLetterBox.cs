/*
 * One-shot state that pushes the letterbox menu, or fires DIALOG_SEQUENCE_ENDED when inactive,
 * then exits in both cases.
 */
using UnityEngine;

public class ActionLetterBox : FSMBase
{
    private bool _active;

    public ActionLetterBox(bool setActive)
    {
        _active = setActive;
    }

    public override void OnEnter()
    {
        if (_active)
            MenuManager.PushMenu("LetterBoxingMenu", true);
        else
           WorldEventManager.TriggerEvent(WorldEventType.DIALOG_SEQUENCE_ENDED, null);
        ExitState();
    }

}
