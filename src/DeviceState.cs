using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// What this device keeps apart from the player's synced state: lives and their recharge clock,
/// the animal booster meter, the last level and version played, and device flags. Each value is
/// kept as text in PlayerPrefs and saved at once.
/// </summary>
public static class DeviceState
{
	private const string LIVES = "lives";
	private const string LIVES_TIMESTAMP = "lives_ts";
	private const string LAST_LEVEL_PLAYED = "last_level_played";
	private const string ANIMAL_METER_PERCENT = "animal_meter_percent";
	private const string LAST_VERSION = "last_version";

	public static bool HasValue<T>(string key)
	{
		return PlayerPrefs.HasKey(key);
	}

	/// <summary>
	/// The stored value, or T's default when the key is not set.
	/// </summary>
	public static T GetValue<T>(string key)
	{
		T value = default(T);
		if (PlayerPrefs.HasKey(key))
		{
			value = (T)Convert.ChangeType(PlayerPrefs.GetString(key), typeof(T), CultureInfo.InvariantCulture);
		}
		return value;
	}

	public static void SetValue<T>(string key, T value)
	{
		PlayerPrefs.SetString(key, Convert.ToString(value, CultureInfo.InvariantCulture));
		PlayerPrefs.Save();
	}

	public static void DeleteKey(string key)
	{
		PlayerPrefs.DeleteKey(key);
		PlayerPrefs.Save();
	}

	public static int GetLives()
	{
		return GetValue<int>(LIVES);
	}

	/// <summary>
	/// Raises LIVES_CHANGED with the old and new count, which the HUD's LifeController shows.
	/// </summary>
	public static void SetLives(int lives)
	{
		LifeController.LivesData data;
		data.OldLives = GetLives();
		data.NewLives = lives;
		SetValue(LIVES, lives);
		WorldEventManager.TriggerEvent(WorldEventType.LIVES_CHANGED, data);
	}

	/// <summary>
	/// Adding never fills past DEFAULT_LIVES_COUNT, however long the recharge ran.
	/// </summary>
	public static void AddLives(int amount)
	{
		SetLives(Mathf.Min(GetLives() + amount, GameConfig.instance.DEFAULT_LIVES_COUNT));
	}

	/// <summary>
	/// Never goes below zero; LifeManager starts the recharge clock on its next tick.
	/// </summary>
	public static void ConsumeLives(int amount)
	{
		SetLives(Mathf.Max(GetLives() - amount, 0));
	}

	/// <summary>
	/// UTC seconds the current life started recharging at; 0 when none is.
	/// </summary>
	public static long GetLivesTimestamp()
	{
		return GetValue<long>(LIVES_TIMESTAMP);
	}

	public static void SetLivesTimestamp(long utcSeconds)
	{
		SetValue(LIVES_TIMESTAMP, utcSeconds);
	}

	/// <summary>
	/// The streak moved to PlayerState; ActionPatchProgression merges an older device count into it.
	/// </summary>
	public static int GetWinStreak()
	{
		return PlayerState.GetWinStreak();
	}

	public static int GetLastLevelPlayed()
	{
		return GetValue<int>(LAST_LEVEL_PLAYED);
	}

	public static void SetLastLevelPlayed(int level)
	{
		SetValue(LAST_LEVEL_PLAYED, level);
	}

	public static float GetAnimalMeterPercent()
	{
		return GetValue<float>(ANIMAL_METER_PERCENT);
	}

	public static void SetAnimalMeterPercent(float percent)
	{
		SetValue(ANIMAL_METER_PERCENT, percent);
	}

	public static string GetLastVersion()
	{
		return GetValue<string>(LAST_VERSION);
	}

	public static void SetLastVersion(string version)
	{
		SetValue(LAST_VERSION, version);
	}
}
