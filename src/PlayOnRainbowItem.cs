/*
 * Represents a play-on rainbow reward. Redeeming adds one PregameRainbow entry to the play-on
 * inventory per unit of Amount, and the icon is "rainbow".
 */
using UnityEngine;

public class PlayOnRainbowItem : RedeemableItem
{

    public PlayOnRainbowItem(int amount) : base(amount)
    {
    }

    public override string Type
    {
        get { return "PlayOnRainbowItem"; }
    }

    public override Sprite GetRewardSprite()
    {
        string rainbowSprite = "rainbow";

        Sprite sprite = null;
        if(rainbowSprite != null)
        {
            sprite = GameResourceManager.instance.LoadSprite(rainbowSprite);
        }

        return sprite;
    }

    public override bool Redeem(bool isPurchased)
    {
        // For example, Amount 4 adds four entries. An Amount of zero or below adds nothing but
        // still returns true.
        for (int i = 0; i < Amount; i++)
        {
            GameManager.PlayOnInventory.Add(PregameItemType.PregameRainbow);
        }
        return true;
    }
}
