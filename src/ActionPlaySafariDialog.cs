/*
 * Plays one safari dialog as a finite-state action. When the current safari data has the dialog's
 * camera locator, the camera first eases to it. The dialog tutorial is then shown with
 * letterboxing and the HUD hidden, and the state exits when that tutorial's menu is killed. If
 * another tutorial is already playing, the dialog waits on menu-killed events and retries. The
 * static _isLastDialog flag is shared by all instances: each constructor clears it, it is set when
 * a started dialog counts at most one ActionPlaySafariDialog on the action stack, and OnExit then
 * raises DIALOG_SEQUENCE_ENDED.
 */
using UnityEngine;

public class ActionPlaySafariDialog : FSMBase
{
    private SafariNodeData _scenery;
    private SafariDialog _dialog;
    private string _tutorialName;
    private static bool _isLastDialog;

    public ActionPlaySafariDialog(SafariNodeData scenery, SafariDialog dialog)
    {
        _scenery = scenery;
        _dialog = dialog;
        _isLastDialog = false;

        // Dialogs for the tutorial animal use the reversed generic dialog prefab; every other
        // dialog, including a null one, uses the plain one. This name is also what dialogCompleted
        // matches against.
        if (_dialog != null && _dialog.AnimalType == SafariDialogAnimalType.TutorialAnimal)
        {
            _tutorialName = "GenericSafariDialogReversed";
        }
        else
        {
            _tutorialName = "GenericSafariDialog";
        }
    }

    public override void OnEnter()
    {
        StageCameraLocator locator = null;
        // Without scenery or a dialog there is nothing to show, so the state exits at once.
        if (_scenery != null && _dialog != null)
        {
            if (SafariManager.CurrentData != null)
            {
                locator = SafariManager.CurrentData.GetCameraLocator(_dialog.CameraLocatorName);
            }

            if (locator != null)
            {
                float camSpeed = GameConfig.instance.Cam.CameraLocatorSpeed;
                // playDialog is passed as the tween's completion callback, so the dialog starts
                // only once the camera has arrived.
                CameraManager.MoveIn(locator.Position, Quaternion.Euler(locator.Rotation), camSpeed, playDialog, LeanTweenType.easeInOutQuad);
            }
            else
            {
                playDialog();
            }
        }
        else
        {
            ExitState();
        }
    }

    public override void OnExit()
    {
        if (_isLastDialog)
        {
            WorldEventManager.TriggerEvent(WorldEventType.DIALOG_SEQUENCE_ENDED, null);
        }

        // Both handlers are unregistered here, which also covers an exit reached while the state
        // is still waiting on another tutorial.
        MenuManager.MenuKilledEvent.UnRegister(dialogCompleted);
        MenuManager.MenuKilledEvent.UnRegister(tutorialKilled);
        base.OnExit();
    }

    private void dialogCompleted(object param)
    {
        // MenuKilledEvent fires for any menu; only the kill of this state's own tutorial menu ends
        // the state.
        if ((string)param == _tutorialName)
        {
            ExitState();
        }
    }

    private void tutorialKilled(object param)
    {
        // Any killed menu triggers a retry. If a tutorial is still playing, playDialog registers
        // this handler again and keeps waiting.
        MenuManager.MenuKilledEvent.UnRegister(tutorialKilled);
        playDialog();
    }

    private void playDialog()
    {
        // While another tutorial plays, the dialog would only be queued behind it and its menu not
        // yet open, so it waits for that tutorial's menus to be gone and is played after them.
        if (TutorialManager.IsPlayingTutorial())
        {
            MenuManager.MenuKilledEvent.Register(tutorialKilled);
            return;
        }

        MenuManager.PushMenu("LetterBoxingMenu", true);

        GameManager.HUDState = HUDState.NONE;
        MenuManager.MenuKilledEvent.Register(dialogCompleted);
        playDialog(_scenery, _dialog, _tutorialName);
    }

    /// <summary>
    /// Starts the tutorial by name, then fills in the menu it opened. The text label gets the
    /// localized description, with the player's name passed in when the dialog contains it. For
    /// CurrentPark dialogs the speaking animal is the scenery's AnimalOverride, or its AnimalName
    /// when there is no override; for TutorialAnimal dialogs it is the lion.
    /// </summary>
    private static void playDialog(SafariNodeData scenery, SafariDialog dialog, string tutorialName)
    {
        if (scenery != null && dialog != null)
        {
            if (TutorialManager.IsPlayingTutorial())
            {
                TutorialManager.instance.PlayNextTutorial(tutorialName, false);
            }
            else
            {
                TutorialManager.instance.PlayTutorial(tutorialName, false, true);
            }

            ServiceManager.Analytics.AppPopupShowed(dialog.Id, string.Empty);

            GameObject dialogObj = MenuManager.GetMenu(tutorialName);
            if (dialogObj != null)
            {
                FTUETalkingPanel txtPanel = dialogObj.GetComponent<FTUETalkingPanel>();
                if (txtPanel != null)
                {
                    if (txtPanel.TypingText != null && txtPanel.TypingText.TextLabel != null)
                    {
                        if (dialog.ContainsPlayerName)
                        {
                            txtPanel.TypingText.TextLabel.text = Localizer.Key(dialog.DescriptionLocKey, PlayerState.GetPlayerName());
                            NameFieldDetection nameDetection = txtPanel.TypingText.GetComponent<NameFieldDetection>();
                            if (nameDetection != null)
                            {
                                nameDetection.TextUpdated();
                            }
                        }
                        else
                        {
                            txtPanel.TypingText.TextLabel.text = Localizer.Key(dialog.DescriptionLocKey);
                        }
                    }

                    if (dialog.AnimalType == SafariDialogAnimalType.CurrentPark)
                    {
                        if (!string.IsNullOrEmpty(scenery.AnimalOverride))
                        {
                            txtPanel.TutorialAnimalOverride = scenery.AnimalOverride;
                        }
                        else
                        {
                            txtPanel.TutorialAnimalOverride = scenery.AnimalName;
                        }
                    }
                    else if (dialog.AnimalType == SafariDialogAnimalType.TutorialAnimal)
                    {
                        txtPanel.TutorialAnimalOverride = "animalLion";
                    }
                }

                FTUEObject ftueObj = dialogObj.GetComponent<FTUEObject>();
                if (ftueObj != null)
                {
                    ftueObj.SetTutorialName(dialog.Id);

                    // A count above 1 means more ActionPlaySafariDialog states are stacked, so
                    // KeepAnimal is set. A count of 1 or 0 marks this as the last dialog, so
                    // OnExit will raise DIALOG_SEQUENCE_ENDED.
                    int stackCounter = GameManager.ActionFSM.NumStateInStack(typeof(ActionPlaySafariDialog).Name);
                    if (stackCounter > 1)
                    {
                        ftueObj.KeepAnimal = true;
                    }
                    else
                    {
                        _isLastDialog = true;
                    }

                    if (ParkController.instance != null && dialog.UpcomingTasks != null && dialog.UpcomingTasks.Count > 0)
                    {
                        ParkController.instance.JustUnlockedCheck(scenery, dialog.UpcomingTasks);
                    }
                }
            }
        }
    }
}
