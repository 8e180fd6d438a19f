/*
 * After a board game, updates the played level's node stars and ends the state. When a win changed
 * the stars, it first locks the camera and waits. A loss only refreshes the node without
 * animation, and OnExit always unlocks the camera.
 */
using UnityEngine;

public class ActionLevelStars : FSMBase
{
    public override void OnEnter()
    {
        if (GameManager.PostGameInfo.wonGame)
        {
            bool needUpdate = GameManager.PostGameInfo.updateStars;

            WorldEventManager.TriggerEvent(WorldEventType.ACHIEVEMENT_CHECK);

            if (!GameManager.PostGameInfo.wentToSafari &&
                (Object)PlayerManager.LocalPlayer != (Object)null &&
                (Object)PlayerManager.LocalPlayer.PlayerAnimal != (Object)null)
            {
                PlayerManager.LocalPlayer.PlayerAnimal.ForceInteract(true);
            }

            LevelNode levelNode = TrackManager.GetLevelNode(GameManager.PostGameInfo.level);
            if ((Object)levelNode != (Object)null)
            {
                // Stars animate only when they changed and the player did not go to the safari;
                // the second flag tells the node about the safari path.
                levelNode.UpdateStars(needUpdate && !GameManager.PostGameInfo.wentToSafari, GameManager.PostGameInfo.wentToSafari);
            }

            if (needUpdate)
            {
                CameraManager.Lock(true);

                // The delay is at least 0.15 seconds, so a StarStateDuration of 0.1 still waits
                // 0.15.
                float time = Mathf.Max(0.15f, GameConfig.instance.Environment.StarStateDuration);

                if ((Object)levelNode != (Object)null)
                {
                    if (GameManager.PostGameInfo.wentToSafari)
                    {
                        // After the safari the delay becomes StarCascadeDelay, with no minimum,
                        // and the camera moves to the level over that same time.
                        time = GameConfig.instance.Environment.StarCascadeDelay;
                        CameraManager.MoveToLevel(levelNode.LevelNumber, CameraManager.MovementType.OFF_SPLINE, time);
                    }
                    else if (CameraManager.IsParked)
                    {
                        CameraManager.MoveToLevel(levelNode.LevelNumber, CameraManager.MovementType.OFF_SPLINE);     
                    }
                }

                // Clearing the flag keeps a later run of this state from updating the stars again.
                GameManager.PostGameInfo.updateStars = false;

                LeanTween.delayedCall_NoObject(time, ExitState);
    
            }
            else
            {
                // continue FSM
                this.ExitState();
            }
        }

        //No matter what show the user as cleared, this will remove the on the fence level not getting its star 
        else
        {
            LevelNode levelNode = TrackManager.GetLevelNode(GameManager.PostGameInfo.level);
            if ((Object)levelNode != (Object)null)
            {
                levelNode.UpdateStars(false, false);
            }
            this.ExitState();

        }
    }
    public override void OnExit()
    {
        CameraManager.Lock(false);
        base.OnExit();
    }
}
