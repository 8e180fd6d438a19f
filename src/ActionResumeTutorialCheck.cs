/*
 * Picks one resume step from the player's highest completed level and park progress when this
 * state is entered. At level 1 it replays an intro tutorial, and at level 2 it opens the task
 * menu. At the configured Safari-two level it queues a win-streak sequence, and past that level it
 * may show the win-streak first-time flow. Branches that queue actions, or that find nothing to
 * do, call ExitState themselves.
 */
using UnityEngine;

public class ActionResumeTutorialCheck : FSMBase 
{
	public ActionResumeTutorialCheck()
	{}
	
	public override void OnEnter()
	{
        // The first two branches need both singletons; if either is missing, nothing happens and
        // ExitState is not called here.
        if (PlayerState.MaxLevelCompleted == 1 && !PlayerState.IsParkStepComplete("giraffe_stage1"))
        {
            if (TutorialManager.instance != null && StatusMenu.instance != null)
            {
                // Both intro steps are marked completed before GameIntro-4 plays, with the HUD
                // fully shown and the foreground manipulator taken from the status menu.
                PlayerState.TutorialCompleted("GameIntro-4");
                PlayerState.TutorialCompleted("GameIntro-6");
                GameManager.HUDState = HUDState.ALL;
                TutorialManager.instance.MyForegroundManipulator = StatusMenu.instance.GetComponentInChildren<ForegroundManipulator>();
                TutorialManager.instance.PlayTutorial("GameIntro-4");
            }
        }
        else if (PlayerState.MaxLevelCompleted == 2 && !PlayerState.IsParkStepComplete("giraffe_stage2"))
        {
            if (TutorialManager.instance != null && StatusMenu.instance != null)
            {
                PlayerState.TutorialCompleted("GameIntro-12");
                if (StatusMenu.instance != null)
                    StatusMenu.instance.OpenTaskMenu();
            }
        }
        else if (PlayerState.MaxLevelCompleted == GameConfig.instance.LevelToShowSafariTwoTutorial)
        {
            if (PlayerState.IsAnimalUnlocked("animalGiraffe") && GameConfig.instance.AbTests.WinStreaks)
            {
                PlayerState.CompleteParkStep("rhino_dialogue1", false);
                PlayerState.CompleteParkStep("rhino_dialogue4", false);

                // The queued actions target the level after LevelToShowSafariTwoTutorial, e.g. a
                // setting of 5 sends the camera and pre-game menu to level 6.
                GameManager.ActionFSM.PushNext(new ActionPreGameMenu(GameConfig.instance.LevelToShowSafariTwoTutorial + 1, false));
                GameManager.ActionFSM.PushNext(new ActionCameraToLevelNode(GameConfig.instance.LevelToShowSafariTwoTutorial + 1, CameraManager.MovementType.OFF_SPLINE, true));
                GameManager.ActionFSM.PushNext(new ActionLockedWinStreakMenu("animalGiraffe", true));
                ExitState();
            }
			else if (StatusMenu.instance != null)
			{
				StatusMenu.instance.OpenTaskMenu();
			}
			else
			{
				ExitState();
			}
        }
        else   if (showWinstreakFTUE())
        {
            GameManager.ActionFSM.PushNext(new ActionLockedWinStreakMenu("animalGiraffe", true));
            ExitState();
        } else
        {
            ExitState();
        }
	}

    private bool showWinstreakFTUE()
    {
        bool AbTest_enabled = GameConfig.instance.AbTests.WinStreaks;
        // Strictly greater, so a setting of 5 gives false at level 5 and true from level 6.
        bool minLevelReached = PlayerState.MaxLevelCompleted > GameConfig.instance.LevelToShowSafariTwoTutorial;
        bool FTUE_completed = PlayerState.IsTutorialCompleted("WinStreakTutorial-1");
        return minLevelReached && (!FTUE_completed && AbTest_enabled);
    }
}
