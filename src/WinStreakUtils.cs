/*
 * Static helpers for win streaks tied to the player's favourite creature. The gates check the A/B
 * flag, the creature's AnimalWinStreak and its Enabled flag, and how far the player has
 * progressed. Reward granting, the confirm warning and the max-streak check all resolve the streak
 * through GetActiveWinStreak. The warning and the max-streak check also depend on
 * IsRecordingWinStreak.
 */
using UnityEngine;
using System;


public static class WinStreakUtils
{
    public static bool IsRecordingWinStreak
    {
        get
        {
            bool abTestEnabled = GameConfig.instance.AbTests.WinStreaks;

            AnimalWinStreak activeWinStreak = GetActiveWinStreak();

            // Recording starts one level earlier than the rainbow path. With WinStreakEarlyLevel
            // 10, recording needs MaxLevelCompleted of 9 or more, while CanShowRainbowPath needs
            // 11 or more.
            bool earlyAcceptLevel = PlayerState.MaxLevelCompleted >= (GameConfig.instance.WinStreakEarlyLevel - 1);

            // Active animal must be active, animal tier must be active too.
            if (activeWinStreak == null
                || activeWinStreak.Enabled == false
                || earlyAcceptLevel == false)
            {
                return false;
            }

            // The A/B flag is checked last, after the creature and level conditions pass.
            return abTestEnabled;
        }
    }

    public static bool CanShowRainbowPath
    {
        get
        {
            bool abTestEnabled = GameConfig.instance.AbTests.WinStreaks;

            AnimalWinStreak activeWinStreak = GetActiveWinStreak();

            bool earlyAcceptLevel = PlayerState.MaxLevelCompleted > GameConfig.instance.WinStreakEarlyLevel;

            // Active animal must be active, animal tier must be active too.
            if (activeWinStreak == null
                || activeWinStreak.Enabled == false
               || earlyAcceptLevel == false)
            {
                return false;
            }

            return abTestEnabled;
        }
    }

    public static AnimalWinStreak GetActiveWinStreak()
    {
        AnimalWinStreak winStreak = null;
        // Returns null when the favourite creature has no AnimalData or that animal has no
        // WinStreak.
        string favorite = PlayerState.GetFavoriteCreature();
        AnimalData animal = AnimalConfig.instance.GetAnimal(favorite);
        if (animal != null && animal.WinStreak != null)
        {
            winStreak = animal.WinStreak;
        }
        return winStreak;
    }

    public static void GrantInstantRewards()
    {
        AnimalWinStreak activeWinStreak = GetActiveWinStreak();
        if (activeWinStreak != null)
        {
             // The rewards are chosen by the current streak count. Null entries are skipped, and
             // each reward is added as a game bonus tagged "WinStreak".
             SerializedRedeemableItem[] rewards = activeWinStreak.GetInstantRewardsForStreak(PlayerState.GetWinStreak());

            if (rewards != null)
            {
                foreach (SerializedRedeemableItem item in rewards)
                {
                    if (item != null)
                    {
                        RedeemableItem logic = RedeemableItem.Create(item);

                        PlayerState.AddGameBonus(logic, "WinStreak");
                    }
                }
            }
        }
    }

    public static void ShowFavoriteWarning(Action acceptCallback)
    {
        // A null callback does nothing. When streaks are not recorded or the streak is 0, the
        // callback runs at once. Otherwise the warning shows the streak count and receives the
        // callback for confirm/cancel.
        if (acceptCallback != null)
        {
            int streak = PlayerState.GetWinStreak();
            if (IsRecordingWinStreak && (streak > 0))
            {
                MenuManager.ShowWarning(
                    Localizer.Key("warning"),
                    Localizer.Key("win_streak_warning", streak.ToString()),
                    WarningController.ButtonCategories.ConfirmCancel,
                    acceptCallback);
            }
            else
            {
                acceptCallback();
            }
        }
    }

    public static bool IsMaxWinStreak()
    {
        bool maxStreak = false;

        AnimalWinStreak activeWinStreak = GetActiveWinStreak();
        int winstreak =  PlayerState.GetWinStreak();
        if (IsRecordingWinStreak && activeWinStreak != null)
        {
            // The last tier's WinsToUnlock counts as the maximum. Tiers must be non-empty here, or
            // the index is out of range.
            WinStreakTier last = activeWinStreak.Tiers[activeWinStreak.Tiers.Length - 1];
            if (last != null && winstreak >= last.WinsToUnlock)
            {
                maxStreak = true;
            }
        }

        return maxStreak;
    }
}
