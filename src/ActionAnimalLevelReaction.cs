/*
 * Shows a speech bubble from the player's favorite animal after a level, worded by how the game
 * finished. It only shows on the newest level and once enough earlier runs went without a
 * reaction. OnEnter either shows the bubble and exits after a delay or counts the skip and exits
 * at once.
 */
using UnityEngine;

public class ActionAnimalLevelReaction : FSMBase
{
    /// <summary>
    /// Static, so it carries across instances: it rises by one on each run without a reaction and
    /// returns to zero when one is shown.
    /// </summary>
    public static int TaskIgnoreCount;

    public static bool WillShow;

    /// <summary>
    /// Each new instance clears WillShow, so it only turns true once this instance shows a bubble.
    /// </summary>
    public ActionAnimalLevelReaction()
    {
        WillShow = false;
    }

    public override void OnEnter()
    {
        string speechStr = stringFromFinishType();

        bool show = CanReact();

        if (show && !string.IsNullOrEmpty(speechStr))
        {
            WillShow = true;
            
            TaskIgnoreCount = 0;

            if (PlayerManager.LocalPlayer != null)
            {
                PlayerManager.LocalPlayer.PlayerAnimal.SpeechBubbleWithText(speechStr);
            }

            // The state stays active for 3.5 seconds while the bubble shows.
            LeanTween.delayedCall_NoObject(3.5f, () => { ExitState(); });
        }
        else
        {
            TaskIgnoreCount++;

            ExitState();
        }
    }

    private static string stringFromFinishType()
    {
        string key = string.Empty;

        switch (GameManager.PostGameInfo.finishType)
        {
            case MovesModel.FinishType.CLOSE_WIN:
                {
                    key = "Close_Win_";
                    break;
                }
            case MovesModel.FinishType.LAST_MOVE_WIN:
                {
                    key = "Last_Move_";
                    break;
                }
            case MovesModel.FinishType.TIED_HARE_WIN:
                {
                    key = "TiedHare_";
                    break;
                }
            case MovesModel.FinishType.BIG_WIN:
                {
                    key = "Big_Win_";
                    break;
                }
            case MovesModel.FinishType.CLOSE_FAIL:
                {
                    key = "Close_Fail_";
                    break;
                }
            default:
                break;
        }

        // Finish types without a prefix leave the key empty, so OnEnter shows nothing; with no
        // favorite animal found, the bare prefix is returned unlocalized.
        if (!string.IsNullOrEmpty(key))
        {
            AnimalData favorite = AnimalConfig.instance.GetAnimal(PlayerState.GetFavoriteCreature());

            if (favorite != null)
            {
                string favName = favorite.IconID;

                key += favName;
                key = Localizer.Key(key);
            }
        }

        return key;
    }

    public static bool CanReact()
    {
        bool canReact = isLevel() && hasIgnored();

        return canReact;
    }

    private static bool isLevel()
    {
        // The played level must be the highest completed one or the next; with MaxLevelCompleted
        // 20, levels 20 and 21 pass and 19 fails.
        bool level = PlayerState.MaxLevelCompleted >= GameConfig.instance.AutoPopupTaskMenuConfig.LevelRequirement
                    && (PlayerState.MaxLevelCompleted == GameManager.PostGameInfo.level || PlayerState.MaxLevelCompleted + 1 == GameManager.PostGameInfo.level);

        return level;
    }

    private static bool hasIgnored()
    {
        // With IgnoresAllowed 2, two runs without a reaction bring the count to 2, so the third
        // run can react.
        bool hasIgnored = TaskIgnoreCount >= GameConfig.instance.AnimalFinishReactionConfig.IgnoresAllowed;

        return hasIgnored;
    }
}

[System.Serializable]
public class AnimalFinishReactionConfig
{
    [LitJson.JsonInclude]
    public int LevelRequirement;
    [LitJson.JsonInclude]
    public int IgnoresAllowed;
}
