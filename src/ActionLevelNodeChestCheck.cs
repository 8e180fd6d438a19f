/// <summary>
/// Awards a chest for the level just played and opens the player's node chest. This needs cards
/// enabled, the level completed, no soak run, and a local player holding a node chest for that
/// level; otherwise the state ends at once.
/// </summary>
public class ActionLevelNodeChestCheck : FSMBase
{
    public override void OnEnter()
    {
        bool levelCompleted = GameManager.PostGameInfo.level <= PlayerState.MaxLevelCompleted;

        if (GameConfig.instance.Mode.CardsEnabled && levelCompleted && !GameManager.SoakActive && PlayerManager.LocalPlayer != null && PlayerManager.LocalPlayer.HasNodeChest(GameManager.PostGameInfo.level))
        {
            int currentLevel = GameManager.PostGameInfo.level;
            if (currentLevel > 0)
            {
                // Medium tier is checked first. With an offset of 5 and a spacing of 10, levels 5,
                // 15 and 25 get a medium chest even if they also fit the low tier spacing.
                if ((currentLevel - GameConfig.instance.Gacha.NodeChest.MidTierChestLevelOffset) % GameConfig.instance.Gacha.NodeChest.LevelsBetweenMedTierChest == 0)
                {
                    PlayerState.EarnedCardChest(ChestType.ChestMediumTier, ChestSource.level);
                }
                else if (currentLevel % GameConfig.instance.Gacha.NodeChest.LevelsBetweenLowTierChest == 0)
                {
                    // A low tier level that equals the animal level requirement gives the
                    // first-time chest instead.
                    if (currentLevel == GameConfig.instance.AnimalLevel.LevelRequirement)
                    {
                        PlayerState.EarnedCardChest(ChestType.ChestFTUE, ChestSource.level);
                    }
                    else
                    {
                        PlayerState.EarnedCardChest(ChestType.ChestLowTier, ChestSource.level);
                    }
                }
            }

            // This reset and the chest opening run even when no chest type matched or the level is
            // 0 or below; this path does not call ExitState.
            PlayerState.LevelNodeChestEarned = 0;
            PlayerManager.LocalPlayer.OpenLevelNodeChest();
        }
        else
        {
            this.ExitState();   
        }
    }
}
