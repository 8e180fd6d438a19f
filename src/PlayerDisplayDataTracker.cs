/*
 * Keeps a local cache of players' display data (name, creature, hat, level, picture) keyed by id,
 * and pushes the local player's own changes to the identity service. Ids enter a tracked set and a
 * pending queue through RegisterId or social friend updates; Fetch drains the queue, asks
 * PlayerIdAccess for data and merges the reply into Players, firing per-id update events. Own
 * changes set a flag in PlayerState that Update retries every 30 seconds until a Success reply
 * clears it.
 */
using UnityEngine;
using System.Collections.Generic;
using SocialNetworkLayer;
using gs.id;
using gs.data;
using System;

public class PlayerDisplayDataTracker : MonoBehaviour
{
#region Public Methods

	public PlayerDisplayDataTracker()
	{
		Players = new Dictionary <string, PlayerData>();
		_socialFriends = new Dictionary <string, SocialPlayer>();
		_playersDisplayUpdateEvents = new Dictionary <string, LANVANIAEvent<PlayerData>>();
	}

	public Dictionary<string, PlayerData> Players { get; private set; }

	public void Start()
	{
		// Favoriting a hat or animal and max level changes re-send the full display data, while a
		// name change sends only the name.
		WorldEventManager.RegisterForEvent(WorldEventType.HAT_FAVORITED, updatePlayer);
		WorldEventManager.RegisterForEvent(WorldEventType.ANIMAL_FAVORITED, updatePlayer);
		WorldEventManager.RegisterForEvent(WorldEventType.PLAYER_MAX_LEVEL_CHANGED, updatePlayer);
		WorldEventManager.RegisterForEvent(WorldEventType.PLAYER_NAME_CHANGED, updatePlayerName);
		// On social connect the own name, data and picture are pushed; a changed app friend list
		// rebuilds the friends and fetches them.
		ServiceManager.M3AClient.SocialConnectEvent.Register(updateSocialDisplay);
		ServiceManager.SocialService.AppFriendsUpdatedEvent.Register(socialUpdate);
	}

	public void Init()
	{
		// Without a client id the check waits for the next config change; otherwise own ids are
		// registered and fetched now. Social connect reruns the check so a newly linked social id
		// is registered too.
		if (ServiceManager.M3AClient.ClientId == null)
		{
			ServiceManager.M3AClient.ConfigChangedEvent.Register(checkClientId);
		}
		else
		{
			checkClientId();
		}
		ServiceManager.M3AClient.SocialConnectEvent.Register(checkClientId);
	}

	public LANVANIAEvent<PlayerData> GetPlayerUpdateEvent(string id)
	{
		// Events are created on demand, so a caller can subscribe before that player's data
		// arrives; onPlayerDataRecieved only fires events that exist here.
		if (!_playersDisplayUpdateEvents.ContainsKey(id))
		{
			_playersDisplayUpdateEvents[id] = new LANVANIAEvent<PlayerData>();
		}
		return _playersDisplayUpdateEvents[id];
	}

	/// <summary>
	/// Drains the whole pending queue when PlayerIdAccess is set. Ids leave the queue before the
	/// request is made.
	/// </summary>
	public void Fetch(System.Action callback)
	{
		// With no PlayerIdAccess the array is empty, so the queue is left intact for a later call
		// and the callback runs at once.
		string[] ids = new string[ServiceManager.M3AClient.PlayerIdAccess != null ? _pendingIds.Count : 0];
		for(int i = 0; i < ids.Length && _pendingIds.Count > 0; i++) {
			ids[i] = _pendingIds.Dequeue();
		}
		Fetch(ids, callback);
	}

	public void Fetch(string[] ids, System.Action callback)
	{
		if (ids == null)
		{
			ids = new string[ServiceManager.M3AClient.PlayerIdAccess != null ? _pendingIds.Count : 0];
			for(int i = 0; i < ids.Length && _pendingIds.Count > 0; i++) {
				ids[i] = _pendingIds.Dequeue();
			}
		}
		if (ids.Length > 0 && ServiceManager.M3AClient.PlayerIdAccess != null)
		{
			ServiceManager.M3AClient.PlayerIdAccess.FetchDisplay(generateTimestampedPlayers(ids), (List<PlayerData> data) =>
			{
				onPlayerDataRecieved(data);
				Util.SafeInvoke(callback);
			});
		}
		else
		{
			Util.SafeInvoke(callback);
		}
	}

	public void SetFakeFriends(PlayerData[] data)
	{
	   if (Players != null && data != null)
	   {
		  foreach (PlayerData playerData in data)
		  {
			 if (!Players.ContainsKey(playerData.PlayerId))
			 {
				Players.Add(playerData.PlayerId, playerData);
			 }
		  }
	   }
	}

	public void FacebookFetch(string[] ids,System.Action callback)
	{
		// Unlike Fetch, the given ids are sent directly and the pending queue is untouched; a null
		// or empty array just runs the callback.
		if (ids != null && ids.Length > 0 && ServiceManager.M3AClient.PlayerIdAccess != null) 
		{
			ServiceManager.M3AClient.PlayerIdAccess.FetchDisplay(generateTimestampedPlayers(ids), (List<PlayerData> data) =>
				{
					onPlayerDataRecieved(data);
					Util.SafeInvoke(callback);
				});
		}
		else
		{
			Util.SafeInvoke(callback);
		}
	}
	

	public void RegisterId(string id)
	{
		// An id stays tracked after its fetch, so registering it again queues nothing.
		if(!_trackedIds.Contains(id))
		{
			_trackedIds.Add(id);
			_pendingIds.Enqueue(id);
		}
	}

	public void RegisterIds(string[] ids)
	{
		for(int i = 0; i < ids.Length; i++) {
			RegisterId(ids[i]);
		}
	}

	public void UnregisterIds(string[] ids)
	{
		for(int i = 0; i < ids.Length; i++) {
			if(_trackedIds.Contains(ids[i])) {
				_trackedIds.Remove(ids[i]);
			}
		}
	}

	public void UnregisterIds(HashSet<string> set)
	{
		_trackedIds.ExceptWith(set);
	}

	public string GetDisplayName(string playerId)
	{
		string result = null;
		// A social friend's network name takes priority over the fetched display name; null when
		// the id is null or unknown.
		if (playerId != null && _socialFriends.ContainsKey(playerId))
		{
			result = _socialFriends[playerId].MySocialFriend.Name;
		}
		else if (playerId != null && Players.ContainsKey(playerId))
		{
			result = Players[playerId].DisplayName;
		}
		return result;
	}

	public string GetCreature(string playerId)
	{
		string result = null;
		if (playerId != null && Players.ContainsKey(playerId))
		{
			result = Players[playerId].CreatureData;
		}
		return result;
	}

	public string GetHat(string playerId)
	{
		string result = null;
		if (playerId != null && Players.ContainsKey(playerId))
		{
			result = Players[playerId].HatData;
		}
		return result;
	}

	public bool GetSpecialProp(string playerId)
	{
		bool result = false;
		if (playerId != null && Players.ContainsKey(playerId))
		{
			result = Players[playerId].SpecialProp;
		}
		return result;
	}

	public int? GetMaxLevel(string playerId)
	{
		int? result = null;
		if (playerId != null && Players.ContainsKey(playerId))
		{
			// The stored highest level passes through GameManager.ClampLevelGlobal; null, not 0,
			// marks an unknown player.
			result = GameManager.ClampLevelGlobal(Players[playerId].HighestLevel);
		}
		return result;
	}

	public ILoader<Texture2D> GetProfilePictureLoader(string playerId)
	{
		ILoader<Texture2D> result = null;
		// Social friends use their own loader; others get one loader per picture URL, cached so
		// players sharing a URL share it.
		if (playerId != null && _socialFriends.ContainsKey(playerId))
		{
			result = _socialFriends[playerId].MySocialFriend.ImageLoader;
		}
		else if (playerId != null && Players.ContainsKey(playerId) && !string.IsNullOrEmpty(Players[playerId].DisplayImage))
		{
			string socialPicUrl = Players[playerId].DisplayImage;
			if(!_playerImageLoaders.ContainsKey(socialPicUrl)) {
				_playerImageLoaders[socialPicUrl] = new SocialNetworkLayer.SocialPictureLoader(Players[playerId].DisplayImage);
			}
			result = _playerImageLoaders[socialPicUrl];
		}
		return result;
	}

	/// <summary>
	/// Removes every queued id, so a following Fetch finds nothing pending unless these ids are
	/// passed back in.
	/// </summary>
	public string[] GetPendingIds() {
		string[] ids = new string[_pendingIds.Count];
		for(int i = 0; i < ids.Length; i++) {
			ids[i] = _pendingIds.Dequeue();
		}
		return ids;
	}

	public string[] GetPreviousIds() {
		string[] ids = new string[_trackedIds.Count];
		int i = 0;
		foreach(string entry in _trackedIds)
		{
			ids[i] = entry;
			++i;
		}
		return ids;
	}
#endregion

#region Social Interaction

	/// <summary>
	/// Fetched friends are merged into Players before the callback receives the same list; without
	/// PlayerIdAccess the callback gets null.
	/// </summary>
	public void GetJamSocialFriends(System.Action<List<PlayerData>> callback) {
		if (ServiceManager.M3AClient.PlayerIdAccess != null) {
			ServiceManager.M3AClient.PlayerIdAccess.GetIdFriends((List<PlayerData> data) => {
				onPlayerDataRecieved(data);
				Util.SafeInvoke(callback, data);
			});
		}
		else {
			Util.SafeInvoke(callback, null);
		}
	}

#endregion

#region Private and Protected Methods and Coroutines

	private void Update()
	{
		// _nextUpdate starts at 0, so the first frame checks; a check at 12.5 s sets the next at
		// 42.5 s. While the flag stays set, data and name are re-sent each check.
		var time = Time.time;
		if (time >= _nextUpdate)
		{
			if (PlayerState.GetBool(PENDING_PLAYER_CHANGE))
			{
				updatePlayer(null);
				if (!string.IsNullOrEmpty(PlayerState.GetPlayerName()))
				{
					updatePlayerName(null);
				}
			}
			_nextUpdate = time + REFRESH_TIMEOUT;
		}
	}

	private void onPlayerDataRecieved(List<PlayerData> data)
	{
		if (data != null) {
			for (int i = 0; i < data.Count; ++i)
			{
				PlayerData playerData = data[i];
				if (playerData != null)
				{
					// A known player is updated in place, and its event fires only if Update
					// reports a change and GetPlayerUpdateEvent created an event; a new player is
					// stored without firing.
					if (Players.ContainsKey(playerData.PlayerId))
					{
						if (Players[playerData.PlayerId].Update(playerData) && (_playersDisplayUpdateEvents.ContainsKey(playerData.PlayerId)))
						{
							_playersDisplayUpdateEvents[playerData.PlayerId].Invoke(playerData);
						}
					}
					else
					{
						Players[playerData.PlayerId] = playerData;
					}
				}
			}
		}
		else {
			// A null list resets the tracked set to exactly the cached ids: ids with no data are
			// dropped and cached ids never registered are added.
			_trackedIds.IntersectWith(Players.Keys);
			_trackedIds.UnionWith(Players.Keys);
		}
	}

	private void updatePlayer(object obj)
	{
		// The flag is set before the request so a failed or skipped send is retried by Update.
		PlayerState.SetValue(PENDING_PLAYER_CHANGE, true);
		if (ServiceManager.M3AClient.PlayerIdAccess != null)
		{
			ServiceManager.M3AClient.PlayerIdAccess.UpdateDisplayData(
				PlayerData.FromPlayerState(),
				playerUpdateCallback);
		}
	}

	private void updatePlayerName(object obj)
	{
		PlayerState.SetValue(PENDING_PLAYER_CHANGE, true);
		if (ServiceManager.M3AClient.PlayerIdAccess != null)
		{
			ServiceManager.M3AClient.PlayerIdAccess.UpdateName(
				PlayerState.GetPlayerName(),
				playerUpdateCallback);
		}
	}

	private void updateSocialDisplay()
	{
		// The own picture URL is sent only when the client id is cached with a non-empty image.
		updatePlayerName(null);
		updatePlayer(null);
		if (ServiceManager.M3AClient.ClientId != null && Players.ContainsKey(ServiceManager.M3AClient.ClientId))
		{
			var profileUrl = Players[ServiceManager.M3AClient.ClientId].DisplayImage;
			if (!string.IsNullOrEmpty(profileUrl))
			{
				ServiceManager.M3AClient.PlayerIdAccess.UpdateImage(
					profileUrl,
					null);
			}
		}
	}

	private void playerUpdateCallback(PlayerUpdateResult result)
	{
		// Any result other than Success leaves the flag set, so Update sends again.
		if (result == PlayerUpdateResult.Success)
		{
			PlayerState.SetValue(PENDING_PLAYER_CHANGE, false);
		}
		else if (result == PlayerUpdateResult.Profanity)
		{
		}
	}

	private void socialUpdate()
	{
		// Cleared first so friends gone from the app list vanish; unseen ids are tracked and
		// queued, then the whole queue is fetched.
		_socialFriends.Clear();
		if (ServiceManager.SocialService.AppFriends != null)
		{
			foreach (var friend in ServiceManager.SocialService.AppFriends)
			{
				string id = friend.MyPlayerData.PlayerId;
				_socialFriends.Add(friend.MyPlayerData.PlayerId, friend);
				if(!_trackedIds.Contains(id)) {
					_trackedIds.Add(id);
					_pendingIds.Enqueue(id);
				}
			}
		}
		Fetch(()=>{});
	}

	private void checkClientId()
	{
		bool callFetch = false;
		// RegisterId skips ids already tracked, but Fetch still runs whenever either id exists,
		// sending anything else queued.
		if (ServiceManager.M3AClient.ClientId != null)
		{
			callFetch |= true;
			RegisterId(ServiceManager.M3AClient.ClientId);
		}
		if (!string.IsNullOrEmpty(ServiceManager.M3AClient.SocialId))
		{
			callFetch |= true;
			RegisterId(ServiceManager.M3AClient.SocialId);
		}
		if (callFetch)
		{
			Fetch(()=>{});
		}
	}

	private Dictionary<string, object> generateTimestampedPlayers(string[] ids)
	{
		// For ids a (cached), null and b (unknown), the result maps a to its stored Timestamp and
		// b to 0; null ids are skipped.
		var result = new Dictionary<string, object>();
		for(int i = 0; i < ids.Length; i++) {
			var id = ids[i];
			if(id != null) {
				if(Players.ContainsKey(id)) {
					result[id] = Players[id].Timestamp;
				}
				else {
					result[id] = 0L;
				}
			}
		}
		return result;
	}
#endregion

#region Private and Protected Members
	private Queue<string> _pendingIds = new Queue<String>();
	private HashSet<string> _trackedIds = new HashSet<string>();
	private Dictionary<string, SocialPlayer> _socialFriends;
	private const string PENDING_PLAYER_CHANGE = "display_player_change";
	private const float REFRESH_TIMEOUT = 30f;
	private float _nextUpdate;
	private Dictionary<string, LANVANIAEvent<PlayerData>> _playersDisplayUpdateEvents;
	private Dictionary<string, ILoader<UnityEngine.Texture2D>> _playerImageLoaders = new Dictionary<string, ILoader<UnityEngine.Texture2D>>();
#endregion
}
