/*
 * Decides whether to open the pre-game menu for a level, then exits at once; the menu itself is
 * pushed as a separate state. A level given to the constructor is selected and shown directly.
 * With none (0), the next level is offered only after a shown post-game win of the player's
 * highest completed level, outside soak runs, with AutoPopupPreGame on and the next level within
 * the playable and safari limits.
 */
using UnityEngine;

public class ActionPreGame : FSMBase
{
    int _levelToPlay;

    public ActionPreGame()
    {
    }

    public ActionPreGame(int levelToPlay)
    {
        _levelToPlay = levelToPlay;
    }

    public override void OnEnter()
    {
        if (_levelToPlay > 0)
        {
            GameManager.SelectedLevel = _levelToPlay;
            ShowPreGameMenu();
        }
        else
        {
            if (StatusMenu.instance != null && StatusMenu.instance.MainCanvas != null)
            {
                StatusMenu.instance.MainCanvas.interactable = true;
            }

            if (GameManager.PostGameInfo.showPost
                && GameManager.PostGameInfo.wonGame
                && !GameManager.SoakActive
                && GameConfig.instance.AutoPopupPreGame
                && PlayerState.MaxLevelCompleted == GameManager.PostGameInfo.level
                && GameManager.PostGameInfo.level < GameManager.MaxPlayableLevel
                && GameManager.PostGameInfo.level < SafariManager.CurrentData.LastLevel)
            {
                // Example: after winning level 7 with MaxLevelCompleted 7 and LastLevel 20, level
                // 8 is offered.
                _levelToPlay = GameManager.PostGameInfo.level + 1;
                ShowPreGameMenu();
            }
        }

        ExitState();
    }

    private void ShowPreGameMenu()
    {
        // Without lives, the out-of-lives action is pushed with openPreGameMenu and close as its
        // callbacks. close chains actions that restore the full HUD and the map.
        if (!GameManager.HasLivesToPlay())
        {
            ActionOutOfLivesMenu preGameRetry = new ActionOutOfLivesMenu(openPreGameMenu, close, false);
            GameManager.ActionFSM.PushNext(preGameRetry);
        }
        else
        {
            openPreGameMenu();
        }
    }

    private void close()
    {
        GameManager.ActionFSM.Chain(new ActionSetHUDState(HUDState.ALL));
        GameManager.ActionFSM.Chain(new ActionMapReady());
        GameManager.ActionFSM.PushChainLast();
    }

    private void openPreGameMenu()
    {
        MenuManager.PushMenuStateNext(new ActionPreGameMenu(_levelToPlay, true), false);
    }
}
