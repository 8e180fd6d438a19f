/*
 * Player identity calls update display data, image URL or name, each reporting a
 * PlayerUpdateResult. Other calls fetch display data or ID friends as PlayerData lists.
 */
using System.Collections.Generic;
using System;


public interface IPlayerIdentityAccess
{
    void UpdateDisplayData(Dictionary<string, object> data, Action<PlayerUpdateResult> callback);
    void UpdateImage(string url, Action<PlayerUpdateResult> callback);
    void UpdateName(string name, Action<PlayerUpdateResult> callback);

    void FetchDisplay(IDictionary<string, object> players, Action<List<PlayerData>> callback);

    void GetIdFriends(Action<List<PlayerData>> callback);
}
