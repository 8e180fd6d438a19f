/*
 * Marks the "newClan" reward type. Redeeming changes no state and returns true.
 */
using UnityEngine;

public class CreateClanItem : RedeemableItem
{

    public CreateClanItem(int amount) : base(amount)
    {
    }

    public override string Type
    {
        get { return "newClan"; }
    }


    public override bool Redeem(bool isPurchased)
    {
        return true;
    }
}
