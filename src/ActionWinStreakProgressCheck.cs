/*
 * Checks after a game whether the win streak has grown while recording is on and its intro
 * tutorial is done. If it has, it pushes the progress menu and listens for menus being popped. A
 * failed check exits the state at once.
 */
using UnityEngine;

public class ActionWinStreakProgressCheck : ActionMenu {
    public ActionWinStreakProgressCheck() : base ("WinStreakProgress", GameStateGroup.WORLD) {
    }

    public override void OnEnter() {
        bool triedToShow = false;
        if (canShow()) {
            // A level at or below the highest completed level passes. For example, level 12 with
            // MaxLevelCompleted at 12 passes.
            bool isNewWinStreakStar = GameManager.PostGameInfo.level <= PlayerState.MaxLevelCompleted;
            if (isNewWinStreakStar) {
                int winStreak = PlayerState.GetWinStreak();
                AnimalWinStreak currentData = WinStreakUtils.GetActiveWinStreak();
                if (currentData != null && winStreak > GameManager.PostGameInfo.priorStreak) {
                    WinStreakTier highestTier = currentData.GetHighestTierInStreak(winStreak);
                    // With a prior streak of 2, a current streak of 3 and a highest tier needing 5
                    // wins, 5 >= 3 holds, so the menu is pushed.
                    if (highestTier != null && highestTier.WinsToUnlock >= winStreak) {
                        _menuGO = MenuManager.PushMenu(_menuName, true);
                        if (_menuGO != null) {
                            WinStreakProgress t = _menuGO.GetComponent<WinStreakProgress>();
                            if (t != null) {
                                t.Init();
                                MenuManager.MenuPoppedEvent.Register(menuPopped);
                            }
                        }
                        triedToShow = true;
                    }
                }
            }
        }

        if (!triedToShow) {
            ExitState();
        }
    }

    private bool canShow() {
        bool recording = WinStreakUtils.IsRecordingWinStreak;
        bool tutComplete = PlayerState.IsTutorialCompleted("WinStreakTutorial-Intro");
        return recording && tutComplete;
    }
}
