/*
 * Represents a reward whose type is the whole original string containing "StageProgress".
 * Redeeming changes no state and always succeeds.
 */
using UnityEngine;

public class StageProgressItem : RedeemableItem
{
    private string _stageId;

    public StageProgressItem(string type, int amount) : base(amount)
    {
        _stageId = type;
    }

    public override string Type
    {
        get { return _stageId; }
    }

    public override bool Redeem(bool isPurchased)
    {
        return true;
    }
}
