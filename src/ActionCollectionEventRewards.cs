/*
 * Shows the rewards dialog for a finished collection tier. When that dialog's menu pops, it queues
 * the next sequence on the game's action state machine and then exits. If the event is not
 * complete, the chain shows the tier rewards, a second rewards menu and the intro for the tier
 * that is now active. Once the event is complete, the chain shows a final menu, a collection
 * rewards menu with the upsell offer, a supersized step and the outro, and then sets the HUD to
 * full. The HUD is hidden on entry.
 */
using UnityEngine;

public class ActionCollectionEventRewards : FSMBase
{
    CollectionTier _tier;
    /// <summary>
    /// Passed to CollectionTier.GetChestForIndex to pick the chest shown in the final rewards menu.
    /// </summary>
    int _tierIndex;

    public ActionCollectionEventRewards(CollectionTier tier, int tierIndex) {
        _tier = tier;
        _tierIndex = tierIndex;
    }

    public override void OnEnter()
    {
        base.OnEnter();

        GameManager.HUDState = HUDState.NONE;

        startRewards1();
    }

    void startRewards1() {
        GameObject menuGO = MenuManager.PushMenu("CollectionEventRewards-1", true);
        // Without a menu or a tier the state exits right away, because no pop would arrive to
        // continue it.
        if (menuGO != null && _tier != null) {
            //Register for menu popped so we can continue logic
            MenuManager.MenuPoppedEvent.Register(menuPopped);

            FTUETalkingPanel ftuePanel = menuGO.GetComponent<FTUETalkingPanel>();
            if (ftuePanel != null) {
                ftuePanel.TypingText.TextLabel.text = Localizer.Key("collection_event_rewards_1", "005EFF", CollectionGoal.GetTextFromBockName(_tier.Goal.Name));
            }

            // Hands the tier to the menu's rewards component.
            CollectionEventRewards1 coll1 = menuGO.GetComponent<CollectionEventRewards1>();
            if(coll1 != null) {
                coll1.Init(_tier);
            }
        } else {
            ExitState();
        }
    }

    void menuPopped(string name) {

        // Only the pop of the first rewards menu continues the flow.
        if (name == "CollectionEventRewards-1") {

            CollectionEvent collEvent = CollectionEvent.Get();
            // The next intro is built from whatever tier the event reports as active at this
            // moment.
            if(!collEvent.IsComplete()) {
                //Not complete - show next tier intro to continue event
                GameManager.ActionFSM.Chain(new ActionLetterBox(false));
                GameManager.ActionFSM.Chain(new ActionRewardsMenu(_tier.Rewards));
                GameManager.ActionFSM.Chain(new ActionLetterBox(true));
                GameManager.ActionFSM.Chain(new ActionMenu("CollectionEventRewards-2", GameStateGroup.NONE));
                GameManager.ActionFSM.Chain(new ActionCollectionEventIntro(collEvent.GetActiveTier()));
                // The chained actions are pushed before ExitState below, so they are queued when
                // this state leaves.
                GameManager.ActionFSM.PushChainNext();
            } else {
                //Last tier
                GameManager.ActionFSM.Chain(new ActionMenu("CollectionEventRewards-3", GameStateGroup.NONE));
                GameManager.ActionFSM.Chain(new ActionLetterBox(false));
                // Title and subtitle are empty strings, and upsell is on, using the event's upsell
                // rewards and store product.
                GameManager.ActionFSM.Chain(new ActionCollectionRewardsMenu(CollectionTier.GetChestForIndex(_tierIndex), _tier.Rewards, string.Empty, string.Empty, true, RedeemableItem.Create(collEvent.UpsellRewards), collEvent.StoreProduct));
                GameManager.ActionFSM.Chain(new ActionLetterBox(true));
                GameManager.ActionFSM.Chain(new ActionSuperSized());
                GameManager.ActionFSM.Chain(new ActionMenu("CollectionEventOutro-1",GameStateGroup.NONE));
                GameManager.ActionFSM.Chain(new ActionLetterBox(false));
                GameManager.ActionFSM.Chain(new ActionSetHUDState(HUDState.ALL));
                GameManager.ActionFSM.PushChainNext();
            }

            ExitState();
        }
    }

    public override void OnExit()
    {
        // Removes the pop listener that startRewards1 registered.
        MenuManager.MenuPoppedEvent.UnRegister(menuPopped);
        base.OnExit();
    }
}
