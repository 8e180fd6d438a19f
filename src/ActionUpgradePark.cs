/*
 * Buys a park stage upgrade through an inventory exchange and plays its reveal. With a scenery
 * controller, stage and exchange present, a successful exchange records the leaves spent and
 * starts stage completion. After the leaf animation time it switches to the safari state and moves
 * the camera to the stage. Without them, a gate upgrade runs the exchange, may grant unlimited
 * lives, completes the park step and moves to the last level. A failed exchange drops every queued
 * action and shows the complete-more menu. OnExit returns the game to the world state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LANVANIA;

public class ActionUpgradePark : FSMBase
{
    /// <summary>
    /// Looked up on entry. Null sends OnEnter to the gate branch or to an immediate exit.
    /// </summary>
    private SafariSceneryController _scenery;
    private InventoryExchange _exchange;
    private SafariNodeStageData _stage;
    /// <summary>
    /// True when the exchange unlocks a park gate rather than upgrading scenery.
    /// </summary>
    private bool _isGateUpgrade;

    public ActionUpgradePark(SafariNodeStageData stage, InventoryExchange exchange, bool isGate = false)
    {
        _stage = stage;
        _exchange = exchange;
        _isGateUpgrade = isGate;

        // The listener is registered at construction, before OnEnter. It is removed both when the
        // event fires and in OnExit.
        WorldEventManager.RegisterForEvent(WorldEventType.SAFARI_UPGRADE_COMPLETE, parkUpgradeComplete);
    }

    public override void OnEnter()
    {
        _scenery = TaskListContent.GetSceneryController(_stage);

        if (_scenery != null && _stage != null && _exchange != null)
        {
            bool exchangeSuccessful = PlayerState.Exchange(_exchange.Id, _exchange.Resource, _exchange.Cost, RedeemableItem.Create(_exchange.Items));

            if (exchangeSuccessful)
            {
                // If we have already played the score card animation, remove so we don't show it again post-purchase
                if (ParkController.instance != null && ParkController.instance.StagesThatHaveBeenShown.Contains(_stage))
                {
                    ParkController.instance.StagesThatHaveBeenShown.Remove(_stage);
                }

                // Builds a per-animal counter key from the scenery's achievement animal; a cost of
                // 20 adds 20 to it.
                string leafsAchievement = "animals_lifetime." + _scenery.AchievementAnimal + ".leaves_spent";

                PlayerState.IncrementInt(leafsAchievement, _exchange.Cost);

                float leafFlyDuration = GameConfig.instance.UI.TaskLeafFlyTime;
                float leafDeductDuration = GameConfig.instance.UI.TaskLeafDeductTime;
                float leafStagger = GameConfig.instance.UI.TaskLeafSpawnDelay;

                if (_scenery != null)
                {
                    float cameraMoveSpeed = GameConfig.instance.Cam.CameraLocatorSpeed;
                    // Completion time covers camera travel, leaf flight, leaf deduction and one
                    // stagger per leaf. For example, camera 1, fly 0.5, deduct 0.5, stagger 0.1
                    // and cost 20 give 4 seconds.
                    _scenery.CompleteStage(_stage, cameraMoveSpeed + leafFlyDuration + leafDeductDuration + (leafStagger * _exchange.Cost));
                }

                // Uses the same leaf timing without the camera travel; with the numbers above, the
                // camera move starts after 3 seconds.
                LeanTween.delayedCall_NoObject(leafFlyDuration + leafDeductDuration + (leafStagger * _exchange.Cost), delegate
                {
                    GameManager.HUDState = HUDState.NONE;
                    GameManager.State = GameState.SAFARI;

                    // Defaults to the scenery's own camera spot, which a named locator in the
                    // current safari data overrides.
                    PRTransform destination = _scenery.GetCameraLocation();
                    StageCameraLocator locator = SafariManager.CurrentData.GetCameraLocator(_stage.CameraLocatorName);
                    if (locator != null)
                    {
                        destination = new PRTransform(locator.Position, Quaternion.Euler(locator.Rotation));
                    }

                    // Pushes the letterbox menu and hides the map node UI before the camera
                    // travels to the stage.
                    MenuManager.PushMenu("LetterBoxingMenu", true);
                    TrackManager.ShowMapNodeUI(false);
                    CameraManager.GetAndSetStartPos();
                    float cameraMoveTime = GameConfig.instance.Cam.CameraLocatorSpeed;
                    CameraManager.MoveIn(destination.pos, destination.rot, cameraMoveTime, delegate
                    {
                        // Marks the camera as parked once it arrives.
                        CameraManager.IsParked = true;
                    }, LeanTweenType.easeInOutQuad);
                });
            }
            else
            {
                if (ParkController.instance != null)
                {
                    ParkController.instance.ClearJustPurchased();
                }

                // On failure, every queued action is dropped and a fresh chain shows the
                // complete-more menu and restores the full HUD.
                GameManager.ActionFSM.PopAll();
                GameManager.ActionFSM.Chain(new ActionMenu("CompleteMoreMenu", GameStateGroup.WORLD));
                GameManager.ActionFSM.Chain(new ActionSetHUDState(HUDState.ALL));
                GameManager.ActionFSM.PushChain(true);
            }
        }
        // Unlocking a park via unlimited lives
        else if (_isGateUpgrade)
        {
            // Reached only when the scenery branch's requirements are not all met.
            bool exchangeSuccessful = PlayerState.Exchange(_exchange.Id, _exchange.Resource, _exchange.Cost, RedeemableItem.Create(_exchange.Items));

            if (exchangeSuccessful)
            {
                // monetary bonus for unlocked park
                if (GameConfig.instance.Mode.RewardForParkUnlock)
                {
                    // When the mode rewards park unlocks, grants the configured unlimited lives as
                    // a game bonus.
                    UnlimitedLivesItem unlimitedLivesItem = new UnlimitedLivesItem( GameConfig.instance.UnlimitedLifeRewardForParks );
                    PlayerState.AddGameBonus(unlimitedLivesItem, "ParkUnlockReward", false);
                }

                GameManager.HUDState = HUDState.NONE;
                GameManager.State = GameState.SAFARI;

                // InventoryExchange already completes the parkstep
                PlayerState.CompleteParkStep(_stage.StageId, true);

                // Wait for the unlock animations to complete
                LeanTween.delayedCall_NoObject(2.0f, delegate
                {
                    // Go to the level
                    CameraManager.MoveToLevel(TrackManager.LastLevel, CameraManager.MovementType.OFF_SPLINE, 1, ExitState);
                });
            }
            else
            {
                if (ParkController.instance != null)
                {
                    ParkController.instance.ClearJustPurchased();
                }

                GameManager.ActionFSM.PopAll();
                GameManager.ActionFSM.Chain(new ActionMenu("CompleteMoreMenu", GameStateGroup.WORLD));
                GameManager.ActionFSM.Chain(new ActionSetHUDState(HUDState.ALL));
                GameManager.ActionFSM.PushChain(true);
            }
        }
        else
        {
            // Neither branch applies, so the state exits without an exchange.
            ExitState();
        }
    }

    private void parkUpgradeComplete(object param)
    {
        // Unregisters first so this handler runs at most once per registration.
        WorldEventManager.UnRegisterForEvent(WorldEventType.SAFARI_UPGRADE_COMPLETE, parkUpgradeComplete);
        ExitState();
    }

    public override void OnExit()
    {
        // Every exit returns the game state to WORLD, replacing the SAFARI state set during the
        // reveal.
        GameManager.State = GameState.WORLD;
        WorldEventManager.UnRegisterForEvent(WorldEventType.SAFARI_UPGRADE_COMPLETE, parkUpgradeComplete);
        base.OnExit();
    }
}
