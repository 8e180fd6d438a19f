using System.Collections.Generic;

/// <summary>
/// What the first social login gives, told in coins: the hard currency among the social login
/// gifts.
/// </summary>
public static class SocialLoginRewardCost
{
	public static string Cost()
	{
		List<RedeemableItem> gifts = RedeemableItem.Create(GameConfig.instance.SocialLoginGifts);
		return (gifts != null ? RedeemableItem.GetTotalAmount<HardCurrencyItem>(gifts) : 0).ToString();
	}
}
