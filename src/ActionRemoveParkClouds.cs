/*
 * Culls the track clouds for the player's world index, then exits straight away.
 */
using UnityEngine;

public class ActionRemoveParkClouds : FSMBase
{
    public override void OnEnter()
    {
        TrackManager.CullClouds(GameManager.GetPlayerWorldIndex());

        ExitState();
    }
}
