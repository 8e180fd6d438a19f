/*
 * Represents a booster reward keyed by BoosterType. Balance and redeem go through PlayerState's
 * powerup counts, and switches pick the sprite and localization key per booster. IsBooster checks
 * a name against the three supported boosters.
 */
using UnityEngine;

public class BoosterItem : RedeemableItem
{
	private BoosterType _booster;
	private const string CROSS_SPRITE = "square_powerup";
	private const string RAINBOW_SPRITE = "rainbow_booster";
	/// <summary>
	/// The ROCKET booster is shown with this butterfly sprite.
	/// </summary>
	private const string BUTTERFLY_SPRITE = "butterfly_powerup";
    
    public BoosterItem(BoosterType type, int amount) : base(amount)
    {
		_booster = type;
    }

    public override string Type
	{
        get { return _booster.ToString(); }
    }

    public override int Balance
	{
        get { return PlayerState.GetPowerups(_booster); }
    }

    public override bool Redeem(bool isPurchased)
	{
        PlayerState.AddPowerups(_booster, Amount);
        return true;
    }

    public override Sprite GetRewardSprite()
    {
		string spriteName = null;
        switch (_booster)
		{
			case BoosterType.CROSS:
				spriteName = CROSS_SPRITE;
			break;
			case BoosterType.RAINBOW:
				spriteName = RAINBOW_SPRITE;
			break;
			case BoosterType.ROCKET:
				spriteName = BUTTERFLY_SPRITE;
			break;
			// Any other booster value logs a warning and leaves spriteName null, so no sprite is
			// loaded.
			default:
				Log.Warning(this, "Unknown booster type: " + Type);
			break;
		}

		Sprite sprite = null;
		if (spriteName != null)
		{
			sprite = GameResourceManager.instance.LoadSprite(spriteName);
		}

		return sprite;
    }


    public override string GetLocalization()
    {
		string locKey = string.Empty;
        switch (_booster)
		{
			case BoosterType.CROSS:
				locKey = "powerup_cross_name";
			break;
			case BoosterType.RAINBOW:
				locKey = "powerup_rainbow_name";
			break;
			// ROCKET uses the "target" localization key.
			case BoosterType.ROCKET:
				locKey = "powerup_target_name";
			break;
			// Unknown boosters log a warning, and Localizer is still called with locKey left
			// empty.
			default:
				Log.Warning(this, "Unknown booster type: " + Type);
			break;
		}
		return Localizer.Key(locKey);
    }

	public static bool IsBooster(string name)
	{
		// Compares lowercased forms, so "cross", "Cross" and "CROSS" all match. A null name throws
		// on ToLower.
		bool isCross = name.ToLower() == BoosterType.CROSS.ToString().ToLower();
		bool isRainbow = name.ToLower() == BoosterType.RAINBOW.ToString().ToLower();
		bool isRocket = name.ToLower() == BoosterType.ROCKET.ToString().ToLower();

		return isCross || isRainbow || isRocket;
	}
}
