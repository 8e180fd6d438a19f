using System;

/// <summary>
/// The gold a first social login is worth, summed from the configured login gifts.
/// </summary>
public static class SocialLoginRewardCost
{
    public static string Cost()
    {
        int coins = 0;
        if (GameConfig.instance.SocialLoginGifts != null)
        {
            foreach (SerializedRedeemableItem gift in GameConfig.instance.SocialLoginGifts)
            {
                if (string.Equals(gift.Id, ResourceType.HardCurrency.ToString(), StringComparison.OrdinalIgnoreCase))
                {
                    coins += gift.Count;
                }
            }
        }
        return coins.ToString();
    }
}
