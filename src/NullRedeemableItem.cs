/// <summary>
/// Stands in for empty or unknown reward types in RedeemableItem.Create, with amount 0 and type
/// "None"; redeeming does nothing and returns true.
/// </summary>
public class NullRedeemableItem : RedeemableItem
{
    public NullRedeemableItem() : base(0)
    {
    }

    public override string Type
    {
        get { return "None"; }
    }

    public override bool Redeem(bool isPurchased)
    {
        return true;
    }
}
