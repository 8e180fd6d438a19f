/*
 * Stands in for the player identity service by reporting success for every update without storing
 * anything, and by answering display and friends requests from the preloaded FetchedPlayerData
 * array.
 */
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// This version is for when the account library is unavailable. It returns the preloaded player data, but will not store anything.
/// </summary>
public class FakePlayerIdentityAccess : IPlayerIdentityAccess
{
    /// <summary>
    /// Source for both fetch methods; if it is null, their callbacks receive null rather than an
    /// empty list.
    /// </summary>
    public PlayerData[] FetchedPlayerData;



    public void UpdateDisplayData(Dictionary<string, object> data, System.Action<PlayerUpdateResult> callback)
    {
        // The data is discarded, yet callers still see success.
        Util.SafeInvoke(callback, PlayerUpdateResult.Success);
    }



    public void UpdateImage(string url, System.Action<PlayerUpdateResult> callback)
    {
        Util.SafeInvoke(callback, PlayerUpdateResult.Success);
    }



    public void UpdateName(string name, System.Action<PlayerUpdateResult> callback)
    {
        Util.SafeInvoke(callback, PlayerUpdateResult.Success);
    }



	public void FetchDisplay(IDictionary<string, object> players, Action<List<PlayerData>> callback)
	{
        // The players argument is ignored, so every caller gets all preloaded entries.
        Util.SafeInvoke(callback, processPlayerData());
    }



    public void GetIdFriends(System.Action<List<PlayerData>> callback)
    {
        // Friends are the same full preloaded set as FetchDisplay returns.
        Util.SafeInvoke(callback, processPlayerData());
    }



    /// <summary>
    /// Each call builds a new list, so callers changing the list leave FetchedPlayerData untouched;
    /// an array of three entries yields a list of those three, in order.
    /// </summary>
    private List<PlayerData> processPlayerData()
    {
        List<PlayerData> playerDataList = null;
        if (FetchedPlayerData != null)
        {
            playerDataList = new List<PlayerData>(FetchedPlayerData.Length);
            for (int it = 0; it < FetchedPlayerData.Length; it++)
            {
                playerDataList.Add(FetchedPlayerData[it]);
            }
        }
        return playerDataList;
    }
}
