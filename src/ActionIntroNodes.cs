using System;

/// <summary>
/// Shows the intro levels with the lion as favourite, then exits after a fixed 0.75 seconds.
/// </summary>
public class ActionIntroNodes : FSMBase
{
    public override void OnEnter()
    {
        PlayerState.FavoriteCreature("animalLion");

        GameManager.State = GameState.STARTER;
        TrackManager.ShowIntroLevels(true);
        
        // hack... give it a second to spawn
        LeanTween.delayedCall_NoObject(0.75f, new Action(this.ExitState));
    }
}
