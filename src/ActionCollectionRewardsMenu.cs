/*
 * Extends the rewards menu action so that a completed upsell in the shown RewardsMenu marks the
 * active collection event as upsold. The listener is added after the base menu has been pushed and
 * is removed on exit.
 */
using UnityEngine;

public class ActionCollectionRewardsMenu : ActionRewardsMenu
{
    /// <summary>
    /// Kept so that OnExit unregisters from the same menu component it registered on.
    /// </summary>
    RewardsMenu rewardsMenu;

    public ActionCollectionRewardsMenu(string chestName, System.Collections.Generic.List<RedeemableItem> rewards, string title = null, string subtitle = null, bool upsell = false, System.Collections.Generic.List<RedeemableItem> upsellRewards = null, StoreProduct product = null) : base(chestName, rewards, title, subtitle, upsell, upsellRewards, product) {	
    }

    public override void OnEnter()
    {
        base.OnEnter();

        if(_menuGO != null) {
            rewardsMenu = _menuGO.GetComponent<RewardsMenu>();
            if(rewardsMenu != null) {
                rewardsMenu.UpsellCompletedEvent.Register(upsold);
            }
        }

    }

    void upsold() {
        CollectionEvent collEvent = CollectionEvent.Get();
        if(collEvent != null) {
            collEvent.Upsold = true;
        }
    }

    public override void OnExit()
    {
        if(rewardsMenu != null) {
            rewardsMenu.UpsellCompletedEvent.UnRegister(upsold);
        }
        base.OnExit();
    }
}
