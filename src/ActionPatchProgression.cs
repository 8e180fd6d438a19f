/*
 * Repairs saved player progress when the state is entered, then exits straight away. OnEnter runs
 * the repair steps in a fixed order. Tutorial flags are checked first, then streak values stored
 * on the device are folded into PlayerState, then the social reward and the economy are
 * reconciled, and last the win-streak rollback for players at levels 4 to 7 is applied. Every step
 * is synchronous, so ExitState is reached within OnEnter. Tutorials or menus started along the way
 * keep running after the state has exited.
 */
using System;
using UnityEngine;

public class ActionPatchProgression : FSMBase
{

    public ActionPatchProgression()
    {
    }

    public override void OnEnter()
    {
        // tutorialFixCheck runs before patchNewWinStreakFTUE, so it decides from the tutorial and
        // unlock flags as they were saved, not as the later rollback for levels 4 and 5 leaves
        // them.
        tutorialFixCheck();
        patchPlayerState();
        patchDeviceStateWinStreaks();
        checkMissingSocialReward();
        checkEconomyUpdate();

        patchNewWinStreakFTUE();

        ExitState();
    }

    /// <summary>
    /// Acts only when GameIntro-1 is finished, a TutorialManager exists and at least one level is
    /// completed. The three cases are tried in priority order and at most one runs. An unlocked
    /// giraffe with GameIntro-18 unfinished marks the intro tutorials done. Otherwise an unfinished
    /// GameIntro-4 restarts the park one intro. Otherwise a player at or past
    /// LevelToShowSafariTutorial with GameIntro-12 unfinished gets the park two intro. Example:
    /// giraffe locked, GameIntro-4 done and MaxLevelCompleted below that config level leaves
    /// everything as it is.
    /// </summary>
    private void tutorialFixCheck()
    {
        if (PlayerState.IsTutorialCompleted("GameIntro-1") && TutorialManager.instance != null &&
            PlayerState.MaxLevelCompleted >= 1)
        {
            if (PlayerState.IsAnimalUnlocked("animalGiraffe") && !PlayerState.IsTutorialCompleted("GameIntro-18"))
            {
                skipAnimalFavorite();
            }
            else if (!PlayerState.IsTutorialCompleted("GameIntro-4"))
            {
                startParkOneIntro();
            }
            else if (PlayerState.MaxLevelCompleted >= GameConfig.instance.LevelToShowSafariTutorial &&
                     !PlayerState.IsTutorialCompleted("GameIntro-12"))
            {
                startParkTwoIntro();
            }
        }
    }

    private void patchPlayerState()
    {
        PlayerState.DisableSocialAnimal();
        PlayerState.CheckServiceLevelProgress();
    }

    /// <summary>
    /// Moves streak values kept in DeviceState into PlayerState. The count keeps whichever value is
    /// larger: device 5 and player 3 gives 5, while device 2 and player 3 leaves 3. The pending
    /// flag is copied only when it is true, so a false device value never clears a true player
    /// value. Each device key is deleted once read, so a stored value is merged only once.
    /// </summary>
    private static void patchDeviceStateWinStreaks()
    {
        if (DeviceState.HasValue<int>("streak_count"))
        {
            int deviceStreak = DeviceState.GetValue<int>("streak_count");
            if (deviceStreak > PlayerState.GetInt("streak_count"))
            {
                PlayerState.SetValue("streak_count", deviceStreak);
            }

            DeviceState.DeleteKey("streak_count");
        }

        if (DeviceState.HasValue<bool>("streak_pending"))
        {
            bool deviceStreakPending = DeviceState.GetValue<bool>("streak_pending");
            if (deviceStreakPending)
            {
                PlayerState.SetValue("streak_pending", deviceStreakPending);
            }

            DeviceState.DeleteKey("streak_pending");
        }
    }

    /// <summary>
    /// Marks eight intro tutorials complete in one go, GameIntro-18 among them, so the
    /// tutorialFixCheck branch that calls this no longer matches on a later entry.
    /// </summary>
    private void skipAnimalFavorite()
    {
        PlayerState.TutorialCompleted("GameIntro-4", true);
        PlayerState.TutorialCompleted("GameIntro-17-2", true);
        PlayerState.TutorialCompleted("GameIntro-18", true);
        PlayerState.TutorialCompleted("GameIntro-19", true);
        PlayerState.TutorialCompleted("GameIntro-20", true);
        PlayerState.TutorialCompleted("GameIntro-12", true);
        PlayerState.TutorialCompleted("GameIntro-12-2", true);
        PlayerState.TutorialCompleted("GameIntro-17", true);
    }

    private void skipFtueForUpdateOne()
    {
        PlayerState.UnlockAnimal("animalGiraffe");
        PlayerState.TutorialCompleted("GameIntro-18", true);
        PlayerState.TutorialCompleted("GameIntro-19", true);
        PlayerState.TutorialCompleted("GameIntro-20", true);
        PlayerState.TutorialCompleted("GameIntro-12", true);
        PlayerState.TutorialCompleted("GameIntro-12-2", true);
        PlayerState.TutorialCompleted("GameIntro-17", true);

        ServiceManager.Achievement.CollectAchievement("park1_giraffe");
        WorldEventManager.TriggerEvent(WorldEventType.ACHIEVEMENT_CHECK, null);
    }

    /// <summary>
    /// Locks the camera and opens the task menu; when StatusMenu has no instance, neither happens.
    /// </summary>
    private void startParkTwoIntro()
    {
        if (StatusMenu.instance != null)
        {
            CameraManager.Lock(true);
            StatusMenu.instance.OpenTaskMenu();
        }
    }

    private void startParkOneIntro()
    {
        // Nothing is locked unless the intro tutorial can actually be started to release it.
        if (TutorialManager.instance == null || StatusMenu.instance == null)
        {
            return;
        }

        CameraManager.Lock(true);

        if (PlayerManager.LocalPlayer != null && PlayerManager.LocalPlayer.PlayerAnimal != null)
        {
            // The local player's animal is forced into interaction only when both the player and
            // its animal exist.
            PlayerManager.LocalPlayer.PlayerAnimal.ForceInteract(true);
        }

        if (TutorialManager.instance != null && StatusMenu.instance != null)
        {
            TutorialManager.instance.MyForegroundManipulator = StatusMenu.instance.GetComponentInChildren<ForegroundManipulator>();
            TutorialManager.instance.PlayTutorial("GameIntro-4", false, true);
        }
    }

    private void startCardIntro()
    {
        PlayerState.SetLastSafariParkLoaded("RnForest_Park_A");
        CameraManager.Lock(true);
        TutorialManager.instance.PlayTutorial("CardIntro-2", false, true);
    }

    private void skipCardIntro()
    {
        int maxTutorialStep = GameConfig.instance.Gacha.MaxCardTutorialStep;
        int currentTutorialStep = PlayerState.GetCardTutorialStep();
        int steps = maxTutorialStep - currentTutorialStep;
        if (steps > 0)
        {
            PlayerState.ProgressCardTutorial(steps);
        }
    }

    /// <summary>
    /// When the social service reports a connection but the player has no social benefit recorded,
    /// a successful login result is built here and passed through HandleResult, so the
    /// connected-login handling runs again.
    /// </summary>
    private void checkMissingSocialReward()
    {
        if (!PlayerState.HasReceivedSocialBenefit && ServiceManager.SocialService.IsSocialConnected)
        {
            ServiceManager.SocialService.HandleResult(new LoginResult(ResponseCode.Ok, true), false);
        }
    }

    /// <summary>
    /// On an economy mismatch, both hard-currency balances (read with true and with false) and the
    /// three lifetime hard-currency counters go through RecalculateInflation and are written back.
    /// The configured economy version and multiplier are then stored on every entry, whether or not
    /// a mismatch was found.
    /// </summary>
    private void checkEconomyUpdate()
    {
        if (PlayerState.EconomyMismatch())
        {
            int hard = LANVANIA.Currency.HardCurrency.Get(true);
            int purchased = LANVANIA.Currency.HardCurrency.Get(false);
            LANVANIA.Currency.HardCurrency.Set(true, PlayerState.RecalculateInflation(hard));
            LANVANIA.Currency.HardCurrency.Set(false, PlayerState.RecalculateInflation(purchased));
            updateEconomyHelper("lifetime_bonus_hard_currency");
            updateEconomyHelper("lifetime_paid_hard_currency");
            updateEconomyHelper("lifetime_used_hard_currency");
        }

        PlayerState.SetValue("econ.version", GameConfig.instance.Economy.Version);
        PlayerState.SetValue("econ.multiplier", GameConfig.instance.Economy.Multiplier);
    }

    /// <summary>
    /// Reads the integer stored under target, rescales it with RecalculateInflation and writes the
    /// result back under the same key.
    /// </summary>
    private void updateEconomyHelper(string target)
    {
        PlayerState.SetValue(target, PlayerState.RecalculateInflation(PlayerState.GetInt(target)));
    }

    /// <summary>
    /// Picks a rollback branch from MaxLevelCompleted alone; any level other than 4 to 7 leaves
    /// everything untouched. The level 4 and 5 branches reset the win-streak tutorials,
    /// GameIntro-12-2 and GameIntro-18, while levels 6 and 7 only adjust rhino steps. Every branch
    /// clears the leaf balance with DebugClearLeaves. Some branches then grant a fixed number of
    /// leaves: 2 at level 4, 3 at level 5 without the giraffe, and 1 at levels 6 and 7 when the
    /// stage step was not yet complete.
    /// </summary>
    private void patchNewWinStreakFTUE()
    {
        if (PlayerState.MaxLevelCompleted == 4)
        {
            // Level 4 puts the giraffe achievements back to InProgress and the rhino ones to
            // Locked before resetQuestManager, so quest state is rebuilt from these values.
            PlayerState.ForceIncompleteAchievement("park1_giraffe", AchievementState.InProgress);
            PlayerState.ForceIncompleteAchievement("giraffe", AchievementState.InProgress);
            PlayerState.ForceIncompleteAchievement("park1_rhino", AchievementState.Locked);
            PlayerState.ForceIncompleteAchievement("rhino", AchievementState.Locked);
            resetQuestManager();

            PlayerState.LockAnimal("animalGiraffe");
            PlayerState.FavoriteCreature("animalLion");

            PlayerState.CompleteParkStep("giraffe_stage3", false);
            PlayerState.CompleteParkStep("giraffe_dialog4", false);
            PlayerState.CompleteParkStep("giraffe_dialog6", false);
            PlayerState.CompleteParkStep("giraffe_dialog7", false);
            PlayerState.CompleteParkStep("rhino_dialogue1", false);
            PlayerState.CompleteParkStep("rhino_dialogue4", false);

            PlayerState.TutorialCompleted("GameIntro-12-2", false);
            PlayerState.TutorialCompleted("GameIntro-18", false);

            PlayerState.TutorialCompleted("WinStreakTutorial-1", false);
            PlayerState.TutorialCompleted("WinStreakTutorial-2", false);
            PlayerState.TutorialCompleted("WinStreakTutorial-3", false);
            PlayerState.TutorialCompleted("WinStreakTutorial-Intro", false);
            PlayerState.TutorialCompleted("WinStreakTutorial-SelectAnimal", false);
            PlayerState.TutorialCompleted("WinStreakTutorial-CloseMenu", false);
            PlayerState.TutorialCompleted("WinStreakTutorial-InputBlocker", false);
            PlayerState.TutorialCompleted("WinStreakTutorial-ChangeAnimal", false);

            PlayerState.DebugClearLeaves();
            PlayerState.AddGameBonus(new LeavesCurrencyItem(2), "Patch leaf cost", false);
        }
        else if (PlayerState.MaxLevelCompleted == 5)
        {
            // Level 5 splits on the giraffe. If it is already unlocked, giraffe progress is kept:
            // its achievements are set to RewardsGranted, the rhino dialogues are marked complete
            // and only the rhino goes back to InProgress. Otherwise the level 4 rollback is
            // applied, with 3 leaves instead of 2.
            if (PlayerState.IsAnimalUnlocked("animalGiraffe"))
            {
                PlayerState.FavoriteCreature("animalLion");
                PlayerState.DebugClearLeaves();

                PlayerState.CompleteParkStep("rhino_dialogue1", true);
                PlayerState.CompleteParkStep("rhino_dialogue4", true);
                PlayerState.ForceIncompleteAchievement("park1_giraffe", AchievementState.RewardsGranted);
                PlayerState.ForceIncompleteAchievement("giraffe", AchievementState.RewardsGranted);

                PlayerState.ForceIncompleteAchievement("park1_rhino", AchievementState.InProgress);
                PlayerState.ForceIncompleteAchievement("rhino", AchievementState.InProgress);
                resetQuestManager();
            }
            else
            {
                PlayerState.LockAnimal("animalGiraffe");
                PlayerState.FavoriteCreature("animalLion");

                PlayerState.CompleteParkStep("giraffe_stage3", false);
                PlayerState.CompleteParkStep("giraffe_dialog4", false);
                PlayerState.CompleteParkStep("giraffe_dialog6", false);
                PlayerState.CompleteParkStep("giraffe_dialog7", false);
                PlayerState.CompleteParkStep("rhino_dialogue1", false);
                PlayerState.CompleteParkStep("rhino_dialogue4", false);

                PlayerState.DebugClearLeaves();
                PlayerState.AddGameBonus(new LeavesCurrencyItem(3), "Patch leaf cost", false);

                PlayerState.ForceIncompleteAchievement("park1_giraffe", AchievementState.InProgress);
                PlayerState.ForceIncompleteAchievement("giraffe", AchievementState.InProgress);
                PlayerState.ForceIncompleteAchievement("park1_rhino", AchievementState.Locked);
                PlayerState.ForceIncompleteAchievement("rhino", AchievementState.Locked);
                resetQuestManager();
            }

            // Both level 5 cases then reset the same tutorial flags as level 4 and set the win
            // streak to 1.
            PlayerState.TutorialCompleted("GameIntro-12-2", false);
            PlayerState.TutorialCompleted("GameIntro-18", false);

            PlayerState.TutorialCompleted("WinStreakTutorial-1", false);
            PlayerState.TutorialCompleted("WinStreakTutorial-2", false);
            PlayerState.TutorialCompleted("WinStreakTutorial-3", false);
            PlayerState.TutorialCompleted("WinStreakTutorial-Intro", false);
            PlayerState.TutorialCompleted("WinStreakTutorial-SelectAnimal", false);
            PlayerState.TutorialCompleted("WinStreakTutorial-CloseMenu", false);
            PlayerState.TutorialCompleted("WinStreakTutorial-InputBlocker", false);
            PlayerState.TutorialCompleted("WinStreakTutorial-ChangeAnimal", false);

            PlayerState.SetWinStreak(1);
        }
        else if (PlayerState.MaxLevelCompleted == 6)
        {
            // Level 6 puts the rhino achievements back to InProgress. If rhino_stage1 is already
            // complete, only rhino_dialog2 is passed to CompleteParkStep with false and no leaves
            // are granted. Otherwise rhino_stage1 and three rhino dialog steps get false, and 1
            // leaf is granted after the clear.
            PlayerState.ForceIncompleteAchievement("park1_rhino", AchievementState.InProgress);
            PlayerState.ForceIncompleteAchievement("rhino", AchievementState.InProgress);
            resetQuestManager();

            if (PlayerState.IsParkStepComplete("rhino_stage1"))
            {
                PlayerState.CompleteParkStep("rhino_dialog2", false);
                PlayerState.DebugClearLeaves();
            }
            else
            {
                PlayerState.CompleteParkStep("rhino_stage1", false);
                PlayerState.CompleteParkStep("rhino_dialog2", false);
                PlayerState.CompleteParkStep("rhino_dialogue1", false);
                PlayerState.CompleteParkStep("rhino_dialogue4", false);
                PlayerState.DebugClearLeaves();
                PlayerState.AddGameBonus(new LeavesCurrencyItem(1), "Patch leaf cost", false);
            }
        }
        else if (PlayerState.MaxLevelCompleted == 7)
        {
            // Level 7 mirrors level 6 one stage later. rhino_stage2 decides whether only
            // rhino_dialog3 gets false, or whether rhino_stage2, rhino_dialog2 and rhino_dialog3
            // all do, together with a 1-leaf grant.
            PlayerState.ForceIncompleteAchievement("park1_rhino", AchievementState.InProgress);
            PlayerState.ForceIncompleteAchievement("rhino", AchievementState.InProgress);
            resetQuestManager();

            if (PlayerState.IsParkStepComplete("rhino_stage2"))
            {
                PlayerState.CompleteParkStep("rhino_dialog3", false);
                PlayerState.DebugClearLeaves();
            }
            else
            {
                PlayerState.CompleteParkStep("rhino_stage2", false);
                PlayerState.CompleteParkStep("rhino_dialog2", false);
                PlayerState.CompleteParkStep("rhino_dialog3", false);
                PlayerState.DebugClearLeaves();
                PlayerState.AddGameBonus(new LeavesCurrencyItem(1), "Patch leaf cost", false);
            }
        }
    }

    /// <summary>
    /// Rebuilds quest state after achievements were forced, but only when the client's quest
    /// manager is a BulletproofQuestManager; any other type is left alone. It sends a state change
    /// whose IsSocialConnected is true exactly when the client has a non-empty SocialId, then asks
    /// for a refresh.
    /// </summary>
    private void resetQuestManager()
    {
        BulletproofQuestManager questManager = ServiceManager.M3AClient.QuestManager as BulletproofQuestManager;
        if (questManager != null)
        {
            gs.StateEventArgs args = new gs.StateEventArgs();
            args.IsSocialConnected = !string.IsNullOrEmpty(ServiceManager.M3AClient.SocialId);
            questManager.OnStateChange(this, args);
            questManager.RefreshQuestState();
        }
    }
}
