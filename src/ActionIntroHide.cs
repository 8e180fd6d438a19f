/*
 * Hides the intro levels once level node 1 exists, then ends the state. If the node is already
 * there it acts at once; otherwise it waits for the nodes-loaded event, and the handler checks the
 * node again so an early event leaves the listener in place.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

public class ActionIntroHide : FSMBase
{
    public override void OnEnter()
    {
        GameManager.State = GameState.STARTER;

        // first check if nodes are loaded
        if ((Object)TrackManager.GetLevelNode(1) != (Object)null)
        {
            NodesLoaded(null);
        }
        else
        {
            // listen to event
            WorldEventManager.RegisterForEvent(WorldEventType.NODES_LOADED, new Action<object>(NodesLoaded));
        }
    }

    private void NodesLoaded(object param)
    {
        // make sure it's finished loading nodes...
        MapNode levelNode = TrackManager.GetLevelNode(1);
        if ((Object)levelNode != (Object)null)
        {
            TrackManager.ShowIntroLevels(false);
            WorldEventManager.UnRegisterForEvent(WorldEventType.NODES_LOADED, new Action<object>(NodesLoaded));
            this.ExitState();
        }
    }
}
