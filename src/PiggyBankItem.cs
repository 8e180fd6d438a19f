/*
 * Represents a piggy bank purchase reward fixed at amount 1. Redeeming passes this item to
 * PiggyBankManager.PurchaseBank and reports success, and it shows the coin stack icon.
 */
using UnityEngine;
using System;

public class PiggyBankItem : RedeemableItem
{

    public PiggyBankItem() : base(1)
    {
        
    }

    public override string Type
    {
        get { return "PiggyBankItem"; }
    }

    public override Sprite GetRewardSprite()
    {
        return GameResourceManager.instance.LoadSprite("shop_coinstack");
    }

    public override bool Redeem(bool isPurchased)
    {
        PiggyBankManager.PurchaseBank(this);
        return true;
    }

}
