/*
 * Fires the game_launch CRM trigger, exiting when the service calls back.
 */
using System;
using UnityEngine;

public class ActionGameLaunch : FSMBase
{
    public ActionGameLaunch() { }

    public override void OnEnter()
    {
        ServiceManager.CRM.CheckTrigger("game_launch", new System.Action(ExitState));
    }
}
