/*
 * Checks the CRM map-sale trigger, passing ExitState as its callback.
 */
using System;

public class ActionMapSale : FSMBase
{
    public override void OnEnter()
    {
        ServiceManager.CRM.CheckTrigger("map_sale", new Action(ExitState));
    }
}
