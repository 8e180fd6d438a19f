/*
 * Adapts an IdentityManager to IPlayerIdentityAccess: each call forwards to the manager and folds
 * its success and error callbacks into a single callback. Updates report Success or, on any
 * APIError, Connectivity; fetches parse the raw reply into PlayerData lists and give null when the
 * reply, its expected key or the request fails.
 */
using System.Collections.Generic;
using gs;
using gs.id;
using gs.data;

public class PlayerIdentityAccess : IPlayerIdentityAccess
{
#region Public Methods

	public PlayerIdentityAccess(IdentityManager idManager)
	{
		_idManager = idManager;
	}

	public void UpdateDisplayData(Dictionary<string, object> data, System.Action<PlayerUpdateResult> callback)
	{
		// The reply contents are not inspected; reaching the success callback alone yields
		// Success.
		_idManager.ChangeDisplayData(data, (IDictionary<string, object> d) =>
		{
			Util.SafeInvoke(callback, PlayerUpdateResult.Success);
		}, (APIError e) =>
		{
			Util.SafeInvoke(callback, PlayerUpdateResult.Connectivity);
		});
	}

	public void UpdateImage(string url, System.Action<PlayerUpdateResult> callback)
	{
		_idManager.ChangeDisplayImage(url, (IDictionary<string, object> d) =>
		{
			Util.SafeInvoke(callback, PlayerUpdateResult.Success);
		}, (APIError e) =>
		{
			Util.SafeInvoke(callback, PlayerUpdateResult.Connectivity);
		});
	}
	public void UpdateName(string name, System.Action<PlayerUpdateResult> callback)
	{
		// A null or empty name is never sent; it is logged and reported as Unknown, which the
		// tracker treats as a failure, so its pending flag stays set.
		if (!string.IsNullOrEmpty(name))
		{
			_idManager.ChangeDisplayName(name, (IDictionary<string, object> d) =>
				{
					Util.SafeInvoke(callback, PlayerUpdateResult.Success);
				}, (APIError e) =>
				{
					Util.SafeInvoke(callback, PlayerUpdateResult.Connectivity);
				});
		}
		else
		{
			Log.Error(this, "We should not be updating the player with a blank or null name!");
			Util.SafeInvoke(callback, PlayerUpdateResult.Unknown);
		}
	}

	public void FetchDisplay(IDictionary<string, object> players, System.Action<List<PlayerData>> callback)
	{
		var onSuccess = new System.Action<IDictionary<string, object>>((IDictionary<string, object> rawData) =>
		{
			if (rawData != null)
			{
				// Players come from the info dictionary keyed by id; an entry is dropped when it
				// parses to null or has an empty display name, so the list can be shorter than the
				// request.
				Dictionary<string, object> upToDatePlayers = rawData.Opt("info", default(Dictionary<string, object>));
				if (upToDatePlayers != null)
				{
					List<PlayerData> results = new List<PlayerData>(upToDatePlayers.Count);
					foreach (string id in upToDatePlayers.Keys)
					{
						object entry = upToDatePlayers[id];
						var playerData = PlayerData.FromObject(id, entry);
						if (playerData != null && !string.IsNullOrEmpty(playerData.DisplayName))
						{
							results.Add(playerData);
						}
					}
					Util.SafeInvoke(callback, results);
				}
				else
				{
					Util.SafeInvoke(callback, (List<PlayerData>)null);
				}
			}
			else
			{
				Util.SafeInvoke(callback, (List<PlayerData>)null);
			}
		});
	
		// The players dictionary is passed on as given; the tracker fills it with ids mapped to
		// their last known timestamps.
		_idManager.GetDisplayInfo(players, onSuccess, (APIError e) =>
		{
			Util.SafeInvoke(callback, (List<PlayerData>)null);
		});
	}

	public void GetIdFriends(System.Action<List<PlayerData>> callback)
	{
		var onSuccess = new System.Action<IDictionary<string, object>>((IDictionary<string, object> rawData) =>
		{
			// Friends come from the friends list; unlike FetchDisplay, entries are not filtered
			// and each is parsed without a separate id.
			if (rawData != null && rawData.Has<List<object>>("friends"))
			{
				List<object> friends = rawData.Get<List<object>>("friends");
				if (friends != null)
				{
					List<PlayerData> results = new List<PlayerData>(friends.Count);
					foreach (object o in friends)
					{
						results.Add(PlayerData.FromObject(o));
					}
					Util.SafeInvoke(callback, results);
				}
				else
				{
					Util.SafeInvoke(callback, (List<PlayerData>)null);
				}
			}
			else
			{
				Util.SafeInvoke(callback, (List<PlayerData>)null);
			}
		});
	
		_idManager.GetFriends(onSuccess, (APIError e) =>
		{
			Util.SafeInvoke(callback, (List<PlayerData>)null);
		});
	}
#endregion

#region Private and Protected Members
	IdentityManager _idManager;
#endregion
}
