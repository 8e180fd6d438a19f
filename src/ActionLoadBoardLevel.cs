/*
 * Checks every frame whether the game can enter board mode, shutting the board down while it
 * cannot. Once it can, it loads one board level and ends the state.
 */
using System;
using UnityEngine;

public class ActionLoadBoardLevel : FSMBase
{
    private int levelOffset = 0;
    private string levelName = string.Empty;

    public ActionLoadBoardLevel() { }

    public ActionLoadBoardLevel(int offset)
    {
        levelOffset = offset;
    }

    public ActionLoadBoardLevel(string level)
    {
        levelName = level;
    }

    public override void OnUpdate()
    {
        base.OnUpdate();

        // wait for all obstacles to clear...
        if (GameManager.CanEnterBoardMode())
        {
            // A level name wins over an offset. An offset of 1 after level 12 loads level 13, and
            // with neither given the default level loads.
            if (!String.IsNullOrEmpty(levelName))
            {
                GameManager.LoadBoardLevel(levelName);
            }
            else if (levelOffset != 0)
            {
                GameManager.LoadBoardLevel(GameManager.LastLoadedLevelNumber + levelOffset, true);
            }
            else
            {
                GameManager.LoadBoardLevel();
            }
            
            this.ExitState();
        }
        else
        {
            GameManager.ShutdownBoard(false);
        }
    }
}
