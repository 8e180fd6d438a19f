/*
 * Player record made of public fields plus an info-changed notification. Setting a field raises
 * nothing, so ChangePlayerInfo must be called to notify registered handlers.
 */
using System;

[Serializable]
public class PlayerModel
{

	public string UniqueID;
	public string Location;
	public string Language;
	public int MaxLevel;
	public int[] LevelScores;
	public int[] LevelStars;
	public int[] GiftsAvailable;
	public int GiftRefreshTimeUTC;
	public int LastPlayedTimeUTC;
	public bool NameChangeNeeded;

	public PlayerModel(string id)
	{
		UniqueID = id;

		UpdatePlayerInfo();
	}

	//Update to match member variables
	private void UpdatePlayerInfo()
	{
		if(!String.IsNullOrEmpty(UniqueID))
		{
		}
	}
	
	//Call this method to notify listeners that the player info changed
	public void ChangePlayerInfo()
	{
		_infoChanged();
	}

	public delegate void PlayerInfoChangedHandler();
	
	/// <summary>
	/// Starts as an empty delegate, so invoking it with no handlers registered does not throw.
	/// </summary>
	private event PlayerInfoChangedHandler _infoChanged = delegate {};
	
	public void RegisterForInfoChangedEvent(PlayerInfoChangedHandler handler)
	{
		_infoChanged += handler;
	}
	
	public void UnregisterForInfoChangedEvent(PlayerInfoChangedHandler handler)
	{
		_infoChanged -= handler;
	}
}
