/*
 * Plays the win-streak text animation after a first-time win past the early levels when a streak
 * exists and the status menu is present, then exits after it plays; otherwise it exits
 * immediately.
 */
using UnityEngine;

public class ActionWinStreakText : FSMBase
{
    public override void OnEnter()
    {
        // 条件判断：首次胜利且后期关卡且有连胜记录
        if (GameManager.PostGameInfo.wonGame && 
            GameManager.PostGameInfo.firstTimeLevelCompleted &&
            PlayerState.MaxLevelCompleted > GameConfig.instance.WinStreakEarlyLevel &&
            StatusMenu.instance != null &&
            PlayerState.GetWinStreak() > 0)
        {
            // 第6关特殊处理
            if (GameManager.PostGameInfo.wonGame && 
                GameManager.PostGameInfo.level == 6)
            {
                // Level 6 animates with false and waits 3.5 seconds instead of 1.75.
                StatusMenu.instance.AnimateWinStreakText(false);
                LeanTween.delayedCall_NoObject(3.5f, () => ExitState());
            }
            else
            {
                // 常规连胜动画
                StatusMenu.instance.AnimateWinStreakText(true);
                LeanTween.delayedCall_NoObject(1.75f, () => ExitState());
            }
        }
        else
        {
            ExitState();
        }
    }
}
