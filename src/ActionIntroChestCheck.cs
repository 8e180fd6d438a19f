/*
 * When cards are enabled, turns a pending level node chest count into at most one medium or low
 * tier chest and clears the count, then opens the chest menu if any chest is held; otherwise it
 * exits.
 */
using UnityEngine;

public class ActionIntroChestCheck : FSMBase
{
    public ActionIntroChestCheck() { }

    public override void OnEnter()
    {
        if (GameConfig.instance.Mode.CardsEnabled)
        {
            if (PlayerState.LevelNodeChestEarned > 0)
            {
                // Medium wins over low: with offset 2, medium every 5 and low every 3, a count of
                // 7 gives medium, 6 gives low and 8 gives none.
                if ((PlayerState.LevelNodeChestEarned - GameConfig.instance.Gacha.NodeChest.MidTierChestLevelOffset) % GameConfig.instance.Gacha.NodeChest.LevelsBetweenMedTierChest == 0)
                {
                    PlayerState.EarnedCardChest(ChestType.ChestMediumTier, ChestSource.level, 1);
                }
                else if (PlayerState.LevelNodeChestEarned % GameConfig.instance.Gacha.NodeChest.LevelsBetweenLowTierChest == 0)
                {
                    PlayerState.EarnedCardChest(ChestType.ChestLowTier, ChestSource.level, 1);
                }

                PlayerState.LevelNodeChestEarned = 0;
            }

            if (ServiceManager.GachaService.HasChest)
            {
                MenuManager.PushMenu("CardChestOpenMenu", true);
            }
            else
            {
                this.ExitState();
            }
        }
        else
        {
            this.ExitState();
        }
    }
}
