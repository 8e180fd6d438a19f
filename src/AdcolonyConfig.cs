/*
 * Plain serializable data with no behaviour of its own: switches for the rewarded-video features,
 * app and zone ids for each store, and the unlock levels, view limits, reset timeouts and show
 * percentages used to decide when a video is offered.
 */
using System;

/// <summary>
/// Rewarded video settings: GameConfig's Adcolony section.
/// </summary>
[Serializable]
public class AdcolonyConfig
{
	public bool FeatureEnabled;
	public bool OutOfLivesFeatureEnabled;
	public bool OutOfMovesFeatureEnabled;

	public string AndroidAppId;
	public string AndroidOutOfLivesVideoZone;
	public string AndroidOutOfMovesVideoZone;
	public string AndroidPregameVideoZone;
	public string AmazonAppId;
	public string AmazonOutOfLivesVideoZone;
	public string AmazonOutOfMovesVideoZone;
	public string AmazonPregameVideoZone;

	public int LivesVideoUnlockLevel;
	public int LivesVideoLimitCount;
	public int LivesVideoLimitResetTimeoutInSeconds;
	public int MovesVideoUnlockLevel;
	public int MovesLevelMinObjectCount;
	public float MovesAllowedProgressLeft;
	public float MovesPayerShowPercent;
	public float MovesNonPayerShowPercent;
	public int PregameUnlockLevel;
	public int PregameMinLosses;
	public bool ShouldPregameBeOfferedToPayers;
	public bool ShouldPregameBeOfferedToNonPayers;
	public int PregameVideoLimitCount;
	public int PregameVideoLimitResetTimeoutInSeconds;
	/// <summary>
	/// Starts as an empty array, so when the data sets nothing the field holds no rewards rather
	/// than null.
	/// </summary>
	public PregameItemType[] PregameRewards = new PregameItemType[0];
}
