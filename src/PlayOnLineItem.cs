/*
 * Represents a play-on line reward. Redeeming adds one PregameLine entry to the play-on inventory
 * per unit of Amount, and the icon is "line_breaker".
 */
using UnityEngine;

public class PlayOnLineItem : RedeemableItem
{

    public PlayOnLineItem(int amount) : base(amount)
    {
    }

    public override string Type
    {
        get { return "PlayOnLineItem"; }
    }

    public override Sprite GetRewardSprite()
    {
        string lineSprite = "line_breaker";

        Sprite sprite = null;
        if (lineSprite != null)
        {
            sprite = GameResourceManager.instance.LoadSprite(lineSprite);
        }

        return sprite;
    }

    public override bool Redeem(bool isPurchased)
    {
        // For example, Amount 2 adds two entries. An Amount of zero or below adds nothing but
        // still returns true.
        for (int i = 0; i < Amount; i++)
        {
            GameManager.PlayOnInventory.Add(PregameItemType.PregameLine);
        }
        return true;
    }
}
