/*
 * Checks the CRM map-ready trigger with ExitState as callback and, if the check returns true,
 * fires the map-ready event.
 */
using System;
using gs;

public class ActionMapReady : FSMBase
{
    public override void OnEnter()
    {
        if (ServiceManager.CRM.CheckTrigger("map_ready", new Action(ExitState)))
        {
            ServiceManager.M3AClient.FireEvent(GSEvent.MAP_READY);
        }
    }
}
