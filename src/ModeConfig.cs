using System;

/// <summary>
/// Feature switches of the running build: GameConfig's Mode section.
/// </summary>
[Serializable]
public class ModeConfig
{
	public static ModeConfig Current
	{
		get { return GameConfig.instance.Mode; }
	}

	public bool PortraitOnly;
	public bool EnglishOnly;
	public bool AdsEnabled;
	public bool CardsEnabled;
	public bool ClansEnabled;
	public bool HatsEnabled;
	public bool RankEnabled;
	public bool GPGSEnabled;
	public bool JamSocialEnabled;
	public bool StarChestEnabled;
	public bool HowToPlayEnabled;
	public bool EnablePrecaching;
	public bool RewardForParkUnlock;
	public bool MapAnimalGoesToStreak;
	public bool BottomMapSafariPanel;
	public bool TotemLeaderboardsEnabled;
	// Unique ids of park animals kept out of the park panel.
	public string[] AnimalsHidden;
}
