using System.Collections.Generic;

/// <summary>
/// A booster in play: the stock the player holds, whether it is unlocked, and buying one.
/// </summary>
public class BoosterGameModel
{
    private const string AWARD_KEY = "boosters_award.";

    private BoosterDefinition _definition;

    /// <summary>
    /// A free booster given once when it unlocks; it is spent before the player's stock.
    /// </summary>
    public bool HasTutorialInventory;

    public BoosterGameModel(BoosterDefinition definition)
    {
        _definition = definition;
    }

    public BoosterType Type
    {
        get { return _definition.Type; }
    }

    public int Cost
    {
        get { return _definition.Cost; }
    }

    public int Amount
    {
        get { return PlayerState.GetPowerups(Type); }
    }

    /// <summary>
    /// Unlocked once the player may play its unlock level.
    /// </summary>
    public bool IsUnlocked()
    {
        return PlayerState.MaxLevelCompleted + 1 >= _definition.UnlockAtLevel;
    }

    public void ConsumeOne()
    {
        PlayerState.ConsumePowerup(Type);
    }

    /// <summary>
    /// Buys one with hard currency; false when the player cannot pay.
    /// </summary>
    public bool TryToPurchase()
    {
        List<RedeemableItem> items = new List<RedeemableItem> { new BoosterItem(Type, 1) };
        return PlayerState.Exchange("booster_" + Type.ToString().ToLower(), ResourceType.HardCurrency, Cost, items);
    }

    /// <summary>
    /// Gives the free booster the first time the booster is found unlocked.
    /// </summary>
    public void tryGiveOneTimeAward()
    {
        string key = AWARD_KEY + Type.ToString().ToLower();
        if (IsUnlocked() && !PlayerState.GetBool(key))
        {
            PlayerState.SetValue(key, true);
            HasTutorialInventory = true;
        }
    }
}
