/*
 * Collects the safari dialogs that are now due and queues them as finite-state actions; when at
 * least one was found, an ActionGoToPark is pushed before them. Unlock nodes whose achievement is
 * at RewardsGranted or above are processed first, then those still InProgress; other states add
 * nothing. Each dialog is marked complete in PlayerState when it is collected, not when it plays,
 * so with playDialogs false the due dialogs are used up without being shown. The static
 * _winstreakTutorialCalled flag, cleared by each constructor, stops all further collection once
 * the GameIntro-18 win-streak sequence is queued.
 */
using System.Collections.Generic;
using UnityEngine;

public class ActionQueueSafariDialogs : FSMBase
{
    private bool _playDialogs;
    private static bool _winstreakTutorialCalled;

    public ActionQueueSafariDialogs(bool playDialogs = true)
    {
        _winstreakTutorialCalled = false;
        _playDialogs = playDialogs;
    }

    public override void OnEnter()
    {
        Stack<FSMBase> dialogStack = CompleteDialogs();
        if (_playDialogs)
        {
            if (dialogStack.Count > 0)
            {
                GameManager.ActionFSM.PushNext(new ActionGoToPark(true, false));
            }

            foreach (FSMBase dialog in dialogStack)
            {
                GameManager.ActionFSM.PushNext(dialog);
            }
        }

        ExitState();
    }

    public override void OnExit()
    {
        base.OnExit();
    }

    private static Stack<FSMBase> CompleteDialogs()
    {
        Stack<FSMBase> dialogStack = new Stack<FSMBase>();
        SafariData safariData = SafariManager.CurrentData;
        if (safariData != null)
        {
            foreach (SafariNodeData node in safariData.UnlockNodes)
            {
                AchievementState achievementState = getAchievementState(node);
                if (achievementState >= AchievementState.RewardsGranted)
                {
                    pushDialogs(dialogStack, node);
                }
            }

            foreach (SafariNodeData node in safariData.UnlockNodes)
            {
                AchievementState achievementState = getAchievementState(node);
                if (achievementState == AchievementState.InProgress)
                {
                    pushDialogs(dialogStack, node);
                }
            }
        }

        return dialogStack;
    }

    /// <summary>
    /// The achievement looked up is the node's AchievementOverride when set, or else its UniqueID.
    /// A null node counts as Locked.
    /// </summary>
    private static AchievementState getAchievementState(SafariNodeData node)
    {
        AchievementState achievementState = AchievementState.Locked;
        if (node != null)
        {
            string achievementId = node.UniqueID;
            if (!string.IsNullOrEmpty(node.AchievementOverride))
            {
                achievementId = node.AchievementOverride;
            }

            achievementState = ServiceManager.Achievement.GetAchievementState(achievementId);
        }

        return achievementState;
    }

    /// <summary>
    /// Repeats passes over the node's dialogs for as long as a pass completes at least one, so a
    /// dialog whose dependency is listed after it is still found. Example: with B depending on A
    /// and listed first, pass 1 skips B and queues A, pass 2 queues B, and pass 3 finds nothing and
    /// stops. loopCheck caps this at 101 passes.
    /// </summary>
    private static void pushDialogs(Stack<FSMBase> dialogStack, SafariNodeData scenery)
    {
        if (scenery != null && !_winstreakTutorialCalled)
        {
            int loopCheck = 0;
            bool incompleteSequencedDialog;
            do
            {
                incompleteSequencedDialog = false;

                for (int i = 0; i < scenery.Dialogs.Count; i++)
                {
                    SafariDialog dialog = scenery.Dialogs[i];
                    if (!PlayerState.IsParkStepComplete(dialog.Id))
                    {
                        bool dependenciesMet = true;
                        foreach (string stage in dialog.StageDependencies)
                        {
                            if (!PlayerState.IsParkStepComplete(stage))
                            {
                                dependenciesMet = false;
                                break;
                            }
                        }

                        if (dependenciesMet)
                        {
                            // The step is marked complete before any action is queued, which keeps
                            // later passes and later calls from queuing the same dialog twice.
                            PlayerState.CompleteParkStep(dialog.Id, true);
                            if (dialog.SetupType == SafariDialogSetupType.Scenery)
                            {
                                dialogStack.Push(new ActionPlaySafariDialog(scenery, dialog));
                                // With the WinStreaks test on, rhino_dialog13 is followed on the
                                // stack by a letterboxed sequence around
                                // ActionEarlyWinStreakPart2, and any other last dialog by the
                                // locked win-streak menu for the node's animal.
                                if (GameConfig.instance.AbTests.WinStreaks && dialog.Id == "rhino_dialog13")
                                {
                                    dialogStack.Push(new ActionLetterBox(false));
                                    dialogStack.Push(new ActionGoToPark(true, false));
                                    dialogStack.Push(new ActionSetHUDState(HUDState.ALL));
                                    dialogStack.Push(new ActionEarlyWinStreakPart2());
                                    dialogStack.Push(new ActionLetterBox(true));
                                }
                                else if (GameConfig.instance.AbTests.WinStreaks && dialog.Last)
                                {
                                    dialogStack.Push(new ActionLockedWinStreakMenu(scenery.AnimalName, false));
                                }
                            }
                            else if (dialog.SetupType == SafariDialogSetupType.Custom)
                            {
                                // A custom dialog whose tutorial is already done is still marked
                                // complete above, but it queues nothing.
                                if (!PlayerState.IsTutorialCompleted(dialog.PrefabOverride))
                                {
                                    dialogStack.Push(new ActionPlayTutorial(dialog.PrefabOverride));
                                    // Queuing GameIntro-18 with WinStreaks on adds the giraffe
                                    // win-streak menu, a camera move to level node 6 and the level
                                    // 6 pre-game menu, then sets the static flag and returns. The
                                    // node's remaining dialogs stay unmarked, and later
                                    // pushDialogs calls do nothing until a new instance is
                                    // constructed.
                                    if (GameConfig.instance.AbTests.WinStreaks && "GameIntro-18" == dialog.PrefabOverride)
                                    {
                                        dialogStack.Push(new ActionLockedWinStreakMenu("animalGiraffe", true));
                                        dialogStack.Push(new ActionCameraToLevelNode(6, CameraManager.MovementType.OFF_SPLINE, true));
                                        dialogStack.Push(new ActionPreGameMenu(6, false));
                                        _winstreakTutorialCalled = true;
                                        return;
                                    }
                                }
                            }
                            else
                            {
                                Log.Error(typeof(ActionUpgradePark), "Unknown safari dialog type: " + dialog.SetupType);
                            }
                        }

                        incompleteSequencedDialog = incompleteSequencedDialog || dependenciesMet;
                    }
                }

                loopCheck++;
            } while (incompleteSequencedDialog && loopCheck <= 100);
        }
    }
}
