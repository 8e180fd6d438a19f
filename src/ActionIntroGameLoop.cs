/*
 * Shows the game loop popup after the first level is won, or when forced; otherwise the state
 * exits.
 */
using UnityEngine;

public class ActionIntroGameLoop : ActionMenu
{
	bool _play;
	public ActionIntroGameLoop(bool force = false) : base("GameLoopPopup", GameStateGroup.BOARD)
	{
        // Evaluated at construction, so changes made later are not seen on entry.
        _play = (PlayerState.MaxLevelCompleted == 1 && GameManager.PostGameInfo.level == 1 && GameManager.PostGameInfo.wonGame)? true : force;
	}

    public override void OnEnter()
    {
        if (_play)
            base.OnEnter();        
        else
            ExitState();
    }
}
