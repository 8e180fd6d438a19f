/// <summary>
/// After a collection event's last tier: if the player bought the upsell, shows its rewards too.
/// </summary>
public class ActionSuperSized : FSMBase
{
    public override void OnEnter()
    {
        CollectionEvent collEvent = CollectionEvent.Get();
        if (collEvent != null && collEvent.Upsold && collEvent.UpsellRewards != null)
        {
            _myFSM.PushNext(new ActionRewardsMenu(RedeemableItem.Create(collEvent.UpsellRewards)));
        }
        ExitState();
    }
}
