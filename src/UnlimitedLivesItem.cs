/*
 * Represents an unlimited lives reward. Redeeming passes Amount to the social events manager, and
 * it shows the infinite lives icon.
 */
using UnityEngine;

public class UnlimitedLivesItem : RedeemableItem
{
    public const int SECONDS_IN_MINUTE = 60;

    public UnlimitedLivesItem(int amount) : base(amount)
    {
    }

    public override string Type
    {
        get { return "UnlimitedLives"; }
    }

    public override bool Redeem(bool isPurchased)
    {
        
        ServiceManager.SocialEventsManager.SetUnlimitedLives(Amount);
        return true;
    }

    public override string GetLocalization()
    {
        // Always returns the plural "minutes" text with a leading space, whatever Amount is.
        return " " + Localizer.Key("minutes"); //minutes is in translations as 'minutes', singular minutes doesnt have a translation!
    }

    public override Sprite GetRewardSprite()
    {
        return GameResourceManager.instance.LoadSprite("livesInfinite");
    }
}
