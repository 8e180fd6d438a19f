using System;

/// <summary>
/// Sends the player to the store when the config asks for a newer client than this one.
/// </summary>
public static class ForceUpdate
{
	/// <summary>
	/// Runs on each config change. Versions that don't parse (or no ForceUpdateVersion) ask nothing.
	/// </summary>
	public static void CheckForceUpdate()
	{
		Version required;
		Version client;
		if (Version.TryParse(GameConfig.instance.ForceUpdateVersion ?? string.Empty, out required)
			&& Version.TryParse(DeviceManager.GetClientVersion() ?? string.Empty, out client)
			&& client < required)
		{
			Log.Info(typeof(ForceUpdate), "Client " + client + " is older than " + required);
			MenuManager.ShowWarning(Localizer.Key("forced_update_title"), Localizer.Key("forced_update_desc"),
				WarningController.ButtonCategories.Okay, () => ServiceManager.M3AClient.GoToStore());
		}
	}
}
