/*
 * Shows the map node UI. If the world FSM is in StateBoard, it requests that state's exit, then on
 * each update waits for StateWorld with no card chest menu open; otherwise it exits at once.
 */
using UnityEngine.UI;

public class ActionExitBoardMode : FSMBase
{
    public ActionExitBoardMode() { }

    public override void OnEnter()
    {
        TrackManager.ShowMapNodeUI(true);
        if (GameManager.WorldFSM.GetState().Name == typeof(StateBoard).Name)
        {
            GameManager.WorldFSM.GetState().RequestExit();
        }
        else
        {
            this.ExitState();
        }
    }

    public override void OnUpdate()
    {
        if (GameManager.WorldFSM.GetState().Name == typeof(StateWorld).Name && MenuManager.GetMenu("CardChestOpenMenu") == null)
        {
            this.ExitState();
        }
    }
}
