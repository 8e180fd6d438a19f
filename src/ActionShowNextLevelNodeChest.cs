/*
 * Runs only when cards are enabled, soak mode is off, the post-game level is already completed,
 * and the local player holds a node chest a configured gap ahead whose intro has not played. In
 * that case it triggers the show-next-level-chest event and waits for its done event before
 * exiting. Otherwise it exits at once. OnExit removes the done listener so a later event cannot
 * reach a finished state.
 */
using UnityEngine;

public class ActionShowNextLevelNodeChest : FSMBase
{
    /////////////////////////////////////////////////////////////////////////////////
    /// <summary>
    /// OnEnter
    /// </summary>
    public override void OnEnter()
    {
        // True when the level just played is at or below the highest completed level.
        bool log = (GameManager.PostGameInfo.level <= PlayerState.MaxLevelCompleted);
        // The chest is looked up ahead of the played level; for example, level 10 with a gap of 5
        // checks for a chest at level 15.
        if (GameConfig.instance.Mode.CardsEnabled && log && !GameManager.SoakActive && PlayerManager.LocalPlayer != null && PlayerManager.LocalPlayer.HasNodeChest(GameManager.PostGameInfo.level + GameConfig.instance.Gacha.NodeChest.LevelsBetweenLowTierChest) && !PlayerManager.LocalPlayer.GetNodeChest().GetIntroPlayed())
        {
            WorldEventManager.RegisterForEvent(WorldEventType.SHOW_NEXT_LEVEL_CHEST_DONE, onComplete);
            WorldEventManager.TriggerEvent(WorldEventType.SHOW_NEXT_LEVEL_CHEST);
        }
        else
        {
            ExitState();
        }

    }

    /////////////////////////////////////////////////////////////////////////////////
    /// <summary>
    /// onComplete
    /// </summary>
    private void onComplete(object param = null)
    {
        ExitState();
    }

    /////////////////////////////////////////////////////////////////////////////////
    /// <summary>
    /// OnExit
    /// </summary>
    public override void OnExit()
    {
        WorldEventManager.UnRegisterForEvent(WorldEventType.SHOW_NEXT_LEVEL_CHEST_DONE, onComplete);
        base.OnExit();
    }
}
