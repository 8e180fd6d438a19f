/*
 * Fires the end_of_content CRM trigger, exiting when the service calls back.
 */
using UnityEngine;

public class ActionEndOfContentCheck : FSMBase
{
    public ActionEndOfContentCheck() { }

    public override void OnEnter()
    {
        ServiceManager.CRM.CheckTrigger("end_of_content", ExitState);
    }
}
