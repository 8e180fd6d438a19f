/*
 * Represents a card chest reward. Redeeming records the earned chest with a store source. It then
 * pushes the chest opening menu, but only when cards are enabled, a chest is pending and that menu
 * is not already open.
 */
using UnityEngine;

public class ChestItem : RedeemableItem
{
	private ChestType _chestType;

    public ChestItem(ChestType type, int amount) : base(amount)
    {
		_chestType = type;
    }

    public override string Type
	{
        get { return _chestType.ToString(); }
    }

    public override bool Redeem(bool isPurchased)
	{
        // ChestType.None records nothing but still reports success.
        if (_chestType != ChestType.None)
        {
            PlayerState.EarnedCardChest(_chestType, ChestSource.store, Amount);
        
            // The GetMenu null check stops a second copy of the menu from being pushed.
            if (MenuManager.GetMenu("CardChestOpenMenu") == null &&
                ServiceManager.GachaService.HasChest &&
                GameConfig.instance.Mode.CardsEnabled)
            {
                MenuManager.PushMenu("CardChestOpenMenu", true);
            }
        }

        return true;
    }

    public override string GetLocalization()
	{
        Log.Warning(typeof(ChestItem), "Chest item doesn't have localization");
        return _chestType.ToString();
    }

    public override Sprite GetRewardSprite()
    {
        // Every chest type uses the same "chest" sprite.
        string chestSpriteName = "chest";

		Sprite sprite = null;
		if(chestSpriteName != null)
		{
			sprite = GameResourceManager.instance.LoadSprite(chestSpriteName);
		}

		return sprite;
    }
}
