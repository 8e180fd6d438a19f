/*
 * Exits immediately on entry and does no other work.
 */
using UnityEngine;

public class ActionVisitYourPark : FSMBase
{
    /////////////////////////////////////////////////////////////////////////////////
    /// <summary>
    /// OnEnter
    /// </summary>
    public override void OnEnter()
    {
        ExitState();
    }
}
