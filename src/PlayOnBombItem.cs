/*
 * Represents a play-on bomb reward. Redeeming adds one PregameBomb entry to the play-on inventory
 * per unit of Amount, and the icon is "bomb_breaker".
 */
using UnityEngine;

public class PlayOnBombItem : RedeemableItem
{

    public PlayOnBombItem(int amount) : base(amount)
    {
    }

    public override string Type
    {
        get { return "PlayOnBombItem"; }
    }

    public override Sprite GetRewardSprite()
    {
        string bombSprite = "bomb_breaker";

        Sprite sprite = null;
        if (bombSprite != null)
        {
            sprite = GameResourceManager.instance.LoadSprite(bombSprite);
        }

        return sprite;
    }

    public override bool Redeem(bool isPurchased)
    {
        // For example, Amount 3 adds three entries. An Amount of zero or below adds nothing but
        // still returns true.
        for (int i = 0; i < Amount; i++)
        {
            GameManager.PlayOnInventory.Add(PregameItemType.PregameBomb);
        }
        return true;
    }
}
