/*
 * Opens the card chest menu when cards are enabled, no such menu is already open and the gacha
 * service holds a chest; with cards disabled or no chest it exits.
 */
using UnityEngine;

public class ActionCardChestCheck : FSMBase
{
    public ActionCardChestCheck() { }

    public override void OnEnter()
    {
        if (GameConfig.instance.Mode.CardsEnabled)
        {
            if (MenuManager.GetMenu("CardChestOpenMenu") == null)
            {
                if (ServiceManager.GachaService.HasChest)
                {
                    MenuManager.PushMenu("CardChestOpenMenu", true);
                }
                else
                {
                    this.ExitState();
                }
            }
        }
        else
        {
            this.ExitState();
        }
    }
}
