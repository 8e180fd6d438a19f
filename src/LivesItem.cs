/*
 * Represents a lives reward that adds lives through DeviceState. It does so only when lives are
 * not at the configured default count and no happy hour event is active.
 */
using UnityEngine;

public class LivesItem : RedeemableItem
{
    public LivesItem(int amount) : base(amount)
    {
    }

    public override string Type
    {
        get { return "lives"; }
    }

    public override int Balance
    {
        get { return DeviceState.GetLives(); }
    }

    public override bool CanRedeem()
    {
        // This is an equality test only, so a count above the default does not count as full.
        bool livesFull = DeviceState.GetLives() == GameConfig.instance.DEFAULT_LIVES_COUNT;
        bool happyHourActive = ServiceManager.SocialEventsManager.GetActiveEvent<HappyHourEvent>() != null;

        return !livesFull && !happyHourActive;
    }

    public override bool Redeem(bool isPurchased)
    {
        bool canRedeem = CanRedeem();

        if (canRedeem)
        {
            DeviceState.AddLives(Amount);
        }

        // Returns false when blocked, so callers can tell the lives were not added.
        return canRedeem;
    }



    public override string GetLocalization()
    {
        return Localizer.PluralKey("inbox_life", "inbox_lives", Amount > 1);
    }

    public override Sprite GetRewardSprite()
    {
        return GameResourceManager.instance.LoadSprite("livesIcon");
    }
}
