/*
 * Decides which safari tutorial, if any, to run after a won game in the post-game flow, but only
 * when no tutorial is already playing. If the safari menu tutorial is not done, it locks the
 * camera, makes the player animal interact and plays that tutorial on the status menu. Otherwise,
 * once the level reaches either configured safari task threshold whose tutorial is undone, it
 * opens the task menu. Every other path exits at once, and OnExit releases the camera lock.
 */
using UnityEngine;

public class ActionSafariTutorialCheck : FSMBase
{
    public override void OnEnter()
    {
        if (GameManager.PostGameInfo.showPost && GameManager.PostGameInfo.wonGame && !TutorialManager.IsPlayingTutorial())
        {
            if (!PlayerState.IsTutorialCompleted("GameIntro-4"))
            {
                // Tutorial 4 : Safari Menu
                CameraManager.Lock(true);
                if ((PlayerManager.LocalPlayer != null) && (PlayerManager.LocalPlayer.PlayerAnimal != null))
                {
                    PlayerManager.LocalPlayer.PlayerAnimal.ForceInteract(true);
                }
                if ((TutorialManager.instance != null) && (StatusMenu.instance != null))
                {
                    GameManager.HUDState = HUDState.ALL;
                    // The tutorial draws on the status menu's foreground manipulator, so it is
                    // assigned before PlayTutorial runs. Both instances are checked for null
                    // first.
                    TutorialManager.instance.MyForegroundManipulator = StatusMenu.instance.GetComponentInChildren<ForegroundManipulator>();
                    TutorialManager.instance.PlayTutorial("GameIntro-4", false, true);
                }
            }
            else if (GameManager.PostGameInfo.level >= GameConfig.instance.LevelToShowSafariTutorial && !(PlayerState.IsTutorialCompleted("GameIntro-12"))
                || GameManager.PostGameInfo.level >= GameConfig.instance.LevelToShowSafariTwoTutorial && !(PlayerState.IsTutorialCompleted("GameIntro-12-2")))
            {
                // When the task menu opens, the state does not exit here.
                if (StatusMenu.instance != null)
                {
                    // Tutorial 12 & 13 : Safari Tasks
                    StatusMenu.instance.OpenTaskMenu();
                }
                else
                {
                    ExitState();
                }
            }
            else
            {
                ExitState();
            }
        }
        else
        {
            ExitState();
        }
    }

    public override void OnExit()
    {
        CameraManager.Lock(false);
    }
}
