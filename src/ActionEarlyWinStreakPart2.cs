/*
 * Runs the second part of the early win streak tutorial, but only once the rhino is unlocked and
 * the change-animal tutorial is not yet done. On entry it shows the full HUD and points the
 * tutorial manager at the status menu's foreground manipulator. It then marks both tutorials done,
 * plays the change-animal tutorial, and exits when WIN_STREAK_PART_2_ENDED fires.
 */
using UnityEngine;

public class ActionEarlyWinStreakPart2 : FSMBase
{
    public ActionEarlyWinStreakPart2()
    { }

    public override void OnEnter()
    {
        base.OnEnter();
        if (canShow())
        {
            GameManager.HUDState = HUDState.ALL;
            if (TutorialManager.instance != null && StatusMenu.instance != null)
                TutorialManager.instance.MyForegroundManipulator = StatusMenu.instance.GetComponentInChildren<ForegroundManipulator>();
            // Marking it complete before playing makes canShow false on any later entry.
            PlayerState.TutorialCompleted("WinStreakTutorial-ChangeAnimal", true);
            PlayerState.TutorialCompleted("WinStreakTutorial-1", true);
            TutorialManager.instance.PlayTutorial("WinStreakTutorial-ChangeAnimal", false, true);
            WorldEventManager.RegisterForEvent(WorldEventType.WIN_STREAK_PART_2_ENDED, tutorialComplete);
        }
        else
        {
            ExitState();
        }
    }

    private bool canShow()
    {
        bool show = !PlayerState.IsTutorialCompleted("WinStreakTutorial-ChangeAnimal") && PlayerState.IsAnimalUnlocked("animalRhino");
        return show;
    }

    private void tutorialComplete(object param)
    {
        ExitState();
    }

    public override void OnExit()
    {
        WorldEventManager.UnRegisterForEvent(WorldEventType.WIN_STREAK_PART_2_ENDED, tutorialComplete);
        base.OnExit();
    }
}
