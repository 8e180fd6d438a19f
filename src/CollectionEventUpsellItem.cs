/// <summary>
/// Redeemable item that, while a collection event is active, grants that event's upsell rewards as
/// a game bonus tagged with its type string; Redeem returns true even when no event exists.
/// </summary>
public class CollectionEventUpsellItem : RedeemableItem
{
    // Warning: Don't change the type!
    public override string Type { get { return "CollectionEventUpsellItem"; } }

    public CollectionEventUpsellItem() : base(1)
	{
	}

    public override AnalyticsItemType AnalyticsType()
    {
        return AnalyticsItemType.Transient;
    }

    public override bool Redeem(bool isPurchased)
    {
        CollectionEvent collectionEvent = CollectionEvent.Get();
        if (collectionEvent != null)
        {
            PlayerState.AddGameBonus(Create(collectionEvent.UpsellRewards), Type, true);
        }
        return true;
    }
}
