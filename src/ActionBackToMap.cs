/*
 * Fires the CRM back_to_map trigger, exiting when the service calls back.
 */
using System;
using UnityEngine;

public class ActionBackToMap : FSMBase
{
    public ActionBackToMap() { }

    public override void OnEnter()
    {
        ServiceManager.CRM.CheckTrigger("back_to_map", new Action(ExitState));
    }
}
