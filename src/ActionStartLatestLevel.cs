using UnityEngine;
using gs.util;

/// <summary>
/// Takes the player to their park, loading another world first if needed. It then shows the gate
/// task board or the skip menu, or flies the camera to the current level and starts it.
/// </summary>
public class ActionStartLatestLevel : FSMBase
{
    private bool exitPending = false;

    public override void OnEnter()
    {
        GameManager.HUDState = HUDState.NONE;

        exitPending = false;
    }

    public override void OnUpdate()
    {
        if (!exitPending)
        {
            // The guard makes this run once. The exit is requested first, and the follow-up steps
            // are chained afterwards in the same call.
            exitPending = true;
            ExitState();

            if (SafariManager.CurrentData != null)
            {
                // We are moving the camera to where the player is
                int worldIndex = 0;
                SafariData data = SafariManager.CurrentData;
                if (SafariConfig.instance != null)
                {
                    worldIndex = GameManager.GetPlayerWorldIndex();
                    data = SafariConfig.instance.WorldList[worldIndex];
                    if (data != SafariManager.CurrentData)
                    {
                        // Go towards a different world
                        GameManager.ActionFSM.Chain(new ActionDoorIn(worldIndex));
                        GameManager.ActionFSM.Chain(new ActionLoadWorld(worldIndex));
                        GameManager.ActionFSM.Chain(new ActionWaitLoading());
                        GameManager.ActionFSM.Chain(new ActionDoorOut());
                    }
                }

                if (!data.IsComplete())
                {
                    // At the park's last level with the park incomplete, a menu is shown instead
                    // of a level.
                    if (PlayerState.MaxLevelCompleted == data.LastLevel)
                    {
                        if (data.IsOnGateTask())
                        {
                            // Show task board UI
                            GameManager.ActionFSM.Chain(new ActionMultiTaskMenu(MultiTaskMenu.ContentType.TASKS, false));
                            GameManager.ActionFSM.Chain(new ActionSetHUDState(HUDState.ALL));
                        }
                        else
                        {
                            // Show skip menu
                            GameManager.ActionFSM.Chain(new ActionMenu("SkipUpgradingMenu", GameStateGroup.WORLD));
                            GameManager.ActionFSM.Chain(new ActionSetHUDState(HUDState.ALL));
                        }
                    }
                    else
                    {
                        // Move the camera to the latest level
                        int playerLevel = getLevel(data);
                        GameManager.ActionFSM.Chain(new ActionCameraToLevelNode(playerLevel, CameraManager.MovementType.OFF_SPLINE));
                        GameManager.ActionFSM.Chain(new ActionPreGame(playerLevel));

                        // Can't use this simply, since we need to force a chain on
                        GameManager.ActionFSM.PushChain(true);
                    }

                    // Force a push chain this way.
                    GameManager.ActionFSM.PushChain(true);
                }
                else
                {
                    // No tasks to complete, watch out for end national park menu
                    int playerLevel = getLevel(data);
                    GameManager.ActionFSM.Chain(new ActionCameraToLevelNode(playerLevel, CameraManager.MovementType.OFF_SPLINE));
                    GameManager.ActionFSM.Chain(new ActionPreGame(playerLevel));

                    // Can't use this simply, since we need to force a chain on
                    GameManager.ActionFSM.PushChain(true);
                }
            }
        }
    }

    /// <summary>
    /// Returns the globally clamped current level. Past this park, it walks down from LastLevel to
    /// the first level without 3 stars. For example, with park 1–10 and current level 15, levels 10
    /// and 9 at 3 stars and 8 at 2 stars give 8.
    /// </summary>
    private int getLevel(SafariData parkData)
    {
        int level = GameManager.ClampLevelGlobal(PlayerState.CurrentLevel);
        // 1 means unset; the first loop pass stores LastLevel here.
        int matchingIndex = 1;

        if (level > parkData.LastLevel)
        {
            // We've gone past this nation, find the closest match
            level = parkData.LastLevel;

            for (; level >= parkData.FirstLevel; --level)
            {
                LevelRecord levelRecord = PlayerState.GetLevelRecord(level);
                if (matchingIndex == 1)
                {
                    // If every level of a park starting at 1 has 3 stars, the loop ends at 0 and
                    // LastLevel is used instead.
                    matchingIndex = level;
                }

                if (levelRecord == null || levelRecord.Stars < 3)
                {
                    break;
                }
            }

            // Just play the top level then
            if (level == 0)
            {
                level = matchingIndex;
            }
        }

        return level;
    }
}
