/*
 * Holds the rewards, titles and gift box type for a world-group rewards menu and passes them to
 * its RewardsMenu component on entry. The longer constructor also stores an upsell offer, which is
 * applied after the main Init.
 */
using System.Collections.Generic;

public class ActionRewardsMenu : ActionMenu {
    private List<RedeemableItem> _rewards;
    private string _subtitle;
    private string _title;
    private GiftBoxType _giftBoxType;
    private bool _upsell;
    private List<RedeemableItem> _upsellRewards;
    private StoreProduct _product;

    public ActionRewardsMenu(List<RedeemableItem> rewards, string title=null, string subtitle=null, GiftBoxType giftBoxType=GiftBoxType.NONE) :base("RewardsMenu", GameStateGroup.WORLD) {
        _rewards = rewards;
        _title = title;
        _subtitle = subtitle;
        _giftBoxType = giftBoxType;
    }

    /// <summary>
    /// A chest's rewards; with upsell set, the menu also offers the upsell rewards for the
    /// product. The menu's container is its gift box, whatever the chest.
    /// </summary>
    public ActionRewardsMenu(string chestName, List<RedeemableItem> rewards, string title, string subtitle, bool upsell, List<RedeemableItem> upsellRewards, StoreProduct product) : this(rewards, title, subtitle) {
        _upsell = upsell;
        _upsellRewards = upsellRewards;
        _product = product;
    }

    public override void OnEnter() {
        base.OnEnter();
        // With no menu object or no RewardsMenu component, nothing is initialised, and this action
        // does not exit the state.
        if (_menuGO != null) {
            var menu = _menuGO.GetComponent<RewardsMenu>();
            if (menu != null) {
                menu.Init(_rewards, _title, _subtitle, _giftBoxType);
                // InitUpsell runs only after Init, and only when the longer constructor set upsell
                // to true. The shorter constructor leaves _upsell false.
                if (_upsell) {
                    menu.InitUpsell(_upsellRewards, _product);
                }
            }
        }
    }
}
