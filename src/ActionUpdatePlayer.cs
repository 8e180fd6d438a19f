/*
 * After a won game, updates the players. By default it waits for the local-player-updated event
 * before exiting. Constructed with false, it exits right after starting the update. A lost game
 * exits at once.
 */
using UnityEngine;

public class ActionUpdatePlayer : FSMBase
{
    bool waitForPlayer = true;

    public ActionUpdatePlayer()
    {
        waitForPlayer = true;
    }

    public ActionUpdatePlayer(bool wait)
    {
        waitForPlayer = wait;
    }

    public override void OnEnter()
    {
        if (GameManager.PostGameInfo.wonGame)
        {
            if (waitForPlayer)
            {
                WorldEventManager.QueueForEvent(WorldEventType.LOCAL_PLAYER_UPDATED, OnPlayerUpdated);
                PlayerManager.UpdatePlayers();
            }
            else
            {
                PlayerManager.UpdatePlayers();
                ExitState();
            }
        }
        else
        {
            ExitState();
        }
    }

    void OnPlayerUpdated(object param)
    {
        ExitState();
    }
}
