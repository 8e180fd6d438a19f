/*
 * Queues the dialogs tied to the current safari's gate unlock as finite-state actions, then exits.
 * Every gate dialog is paired with the last entry of UnlockNodes. Scenery dialogs become
 * ActionPlaySafariDialog and custom ones ActionPlayTutorial, skipped when that tutorial is already
 * completed. The HUD is hidden even when playDialogs is false, in which case nothing is queued.
 * Iterating the Stack yields the most recently pushed dialog first, and each is handed to PushNext
 * in that order.
 */
using System.Collections.Generic;
using UnityEngine;

public class ActionQueueGateDialogs : FSMBase
{
    private bool _playDialogs;

    public ActionQueueGateDialogs(bool playDialogs = true)
    {
        _playDialogs = playDialogs;
    }

    public override void OnEnter()
    {
        GameManager.HUDState = HUDState.NONE;
        Stack<FSMBase> dialogStack = CompleteDialogs();
        if (_playDialogs)
        {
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
        // Nothing is collected when the safari data, its gate dialogs or its unlock nodes are
        // null, or when UnlockNodes is empty.
        if (safariData != null && safariData.GateUnlockDialogs != null && safariData.UnlockNodes != null && safariData.UnlockNodes.Count > 0)
        {
            for (int i = 0; i < safariData.GateUnlockDialogs.Count; i++)
            {
                SafariDialog dialog = safariData.GateUnlockDialogs[i];
                SafariNodeData node = safariData.UnlockNodes[safariData.UnlockNodes.Count - 1];
                if (dialog != null && node != null)
                {
                    if (dialog.SetupType == SafariDialogSetupType.Scenery)
                    {
                        dialogStack.Push(new ActionPlaySafariDialog(node, dialog));
                    }
                    else if (dialog.SetupType == SafariDialogSetupType.Custom)
                    {
                        if (!PlayerState.IsTutorialCompleted(dialog.PrefabOverride))
                        {
                            dialogStack.Push(new ActionPlayTutorial(dialog.PrefabOverride));
                        }
                    }
                    else
                    {
                        Log.Error(typeof(ActionUpgradePark), "Unknown safari dialog type: " + dialog.SetupType);
                    }
                }
            }
        }
        return dialogStack;
    }
}
