using UnityEngine;

public static class ClanUtils
{
	// Badges are sprites under Resources, named as ClanModel.Badge holds them.
	private const string BADGE_PATH = "ClanBadges/";

	/// <summary>
	/// Null for a clan without a badge or a badge that isn't there.
	/// </summary>
	public static Sprite LoadBadge(string badge)
	{
		Sprite result = null;
		if (!string.IsNullOrEmpty(badge))
		{
			result = Resources.Load<Sprite>(BADGE_PATH + badge);
		}
		return result;
	}
}
