using UnityEngine;

/// <summary>
/// PlayerPrefs for the types it lacks: bools are kept as 0 or 1, longs as text.
/// </summary>
public static class PlayerPrefsUtil
{
	public static bool GetBool(string key, bool defaultValue)
	{
		return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) != 0;
	}

	public static void SetBool(string key, bool value)
	{
		PlayerPrefs.SetInt(key, value ? 1 : 0);
	}

	public static void IncrementInt(string key, int amount)
	{
		PlayerPrefs.SetInt(key, PlayerPrefs.GetInt(key, 0) + amount);
	}

	public static long GetLong(string key, long defaultValue)
	{
		long value;
		if (long.TryParse(PlayerPrefs.GetString(key, string.Empty), out value))
		{
			return value;
		}
		return defaultValue;
	}

	public static void SetLong(string key, long value)
	{
		PlayerPrefs.SetString(key, value.ToString());
	}
}
