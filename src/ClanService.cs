/*
 * Wraps the client's clan access behind IClanService. Each request is forwarded to
 * ServiceManager.M3AClient.ClanAccess when that exists; otherwise the callback gets a NotConnected
 * result. Reading MyClan also keeps chat connected to the current clan's channel, switching
 * channels when the clan's UniqueID changes. Max-level and leaves world events only raise a
 * pending flag in PlayerState. Update checks that flag every five seconds, clears it and sends
 * UpdatePlayer, and raises it again if the call returns an error. Awake must run before the two
 * events are read.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;



public class ClanService : MonoBehaviour, IClanService
{
	/// <summary>
	/// Unique ID of the clan whose chat channel is connected, or null when none is; each MyClan
	/// read compares the current clan against it.
	/// </summary>
	string _clanChannel = null;
	
	#region IClanService implementation

	public ClanModel MyClan
	{
		get
		{
			// Stays null when ClanAccess is null, and then the chat channel is left as it was.
			ClanModel result = null;
			
			if (ServiceManager.M3AClient.ClanAccess != null) 
			{ 
				result = ServiceManager.M3AClient.ClanAccess.Clan; 
				
				string uid = null;
				
				if (result != null)
				{
					uid = result.UniqueID;
				}
				
				// Covers joining, leaving and switching clans: from null to "A" only connects,
				// from "A" to null only disconnects, and from "A" to "B" does both. Repeated reads
				// of the same clan change nothing.
				if (_clanChannel != uid)
				{
					if (_clanChannel != null)
					{
						ServiceManager.ChatService.Disconnect(_clanChannel);
					}
				
					if (uid != null)
					{
						ServiceManager.ChatService.Connect(uid);
					}
				
					_clanChannel = uid;
				}
			}
			
			return result;
		}
	}
	
	public ClanPlayerModel MyClanPlayer
	{
		get
		{
			ClanPlayerModel result = null;
			
			string clientId = ServiceManager.M3AClient.ClientId;
			
			// MyClan is read twice here, and each read may switch chat channels; the lookup below
			// goes straight to ClanAccess.Clan instead.
			if (MyClan != null && clientId != null && MyClan.ClanPlayers.ContainsKey(clientId))
			{
				result = ServiceManager.M3AClient.ClanAccess.Clan.ClanPlayers[clientId];
			}
			
			return result;
		}	
	}
	
	/// <summary>
	/// Created in Awake, so reading them before Awake runs gives null.
	/// </summary>
	public LANVANIAEvent MyClanUpdatedEvent { get; private set; }
	public LANVANIAEvent MyClanEventUpdatedEvent { get; private set; }
	
	public void Awake()
	{
		MyClanUpdatedEvent = new LANVANIAEvent();
		MyClanEventUpdatedEvent = new LANVANIAEvent();
		
		// Both events go to one handler that only marks a change as pending; the request itself is
		// sent from Update.
		WorldEventManager.RegisterForEvent(WorldEventType.PLAYER_MAX_LEVEL_CHANGED, updatePlayer);
    	WorldEventManager.RegisterForEvent(WorldEventType.LEAVES_CHANGED, updatePlayer);
	}
	
	public void Search(string input, string region, bool browse, Action<ClanSearchResult> callback)
	{
		if (ServiceManager.M3AClient.ClanAccess != null) 
		{ 
			ServiceManager.M3AClient.ClanAccess.Search(input, region, browse, Util.SafeAction(callback)); 
		}
		else
		{
			// The fallback result is one shared instance, so every caller without access gets the
			// same object.
			Util.SafeInvoke(callback, _noClanSearchAccess);
		}
	}
	
	public void Search(List<string> ids, Action<ClanSearchResult> callback)
	{
		if (ServiceManager.M3AClient.ClanAccess != null)
		{
			ServiceManager.M3AClient.ClanAccess.Search(ids, Util.SafeAction(callback));
		}
		else
		{
			Util.SafeInvoke(callback, _noClanSearchAccess);
		}
	}
	
	public void Fetch(string clanId, Action<ClanSearchResult> callback)
	{ 
		if (ServiceManager.M3AClient.ClanAccess != null)
		{
			ServiceManager.M3AClient.ClanAccess.Fetch(clanId, Util.SafeAction(callback));
		}
		else
		{
			Util.SafeInvoke(callback, _noClanSearchAccess);
		}
	}
	
	public void Create(ClanModel clan, Action<ClanUpdateResult> callback)
	{  
		if (ServiceManager.M3AClient.ClanAccess != null) 
		{ 
			ServiceManager.M3AClient.ClanAccess.Create(clan, Util.SafeAction(callback)); 
		}
		else
		{
			Util.SafeInvoke(callback, _noClanUpdateAccess);
		}
	}
	
	public void Change(ClanModel clan, Action<ClanUpdateResult> callback)
	{ 
		if (ServiceManager.M3AClient.ClanAccess != null) 
		{ 
			ServiceManager.M3AClient.ClanAccess.ChangeClan(clan, Util.SafeAction(callback)); 
		}
		else
		{
			Util.SafeInvoke(callback, _noClanUpdateAccess);
		}
	}
	
	public void UpdatePlayer(Action<ClanPlayerResult> callback)
	{
		if (ServiceManager.M3AClient.ClanAccess != null)
		{
			ServiceManager.M3AClient.ClanAccess.UpdatePlayer(Util.SafeAction(callback));
		}
		else
		{
			Util.SafeInvoke(callback, _noClanPlayerAccess);
		}
	}
	
	public void Join(ClanModel clan, Action<ClanPlayerResult> callback)
	{ 
		if (ServiceManager.M3AClient.ClanAccess != null) 
		{ 
			// Only the clan's UniqueID is passed on, not the rest of the model.
			ServiceManager.M3AClient.ClanAccess.Join(clan.UniqueID, Util.SafeAction(callback)); 
		}
		else
		{
			Util.SafeInvoke(callback, _noClanPlayerAccess);
		}
	}
	
	public void Leave(Action<ClanPlayerResult> callback)
	{ 
		if (ServiceManager.M3AClient.ClanAccess != null) 
		{ 
			ServiceManager.M3AClient.ClanAccess.Leave(Util.SafeAction(callback)); 
		}
		else
		{
			Util.SafeInvoke(callback, _noClanPlayerAccess);
		}
	}
	
	public void InvitePlayer(string playerId, Action<ClanPlayerResult> callback)
	{ 
		if (ServiceManager.M3AClient.ClanAccess != null) 
		{ 
			ServiceManager.M3AClient.ClanAccess.InvitePlayer(playerId, Util.SafeAction(callback)); 
		}
		else
		{
			Util.SafeInvoke(callback, _noClanPlayerAccess);
		}
	}
	
	public void AcceptPlayer(string playerId, Action<ClanPlayerResult> callback)
	{ 
		if (ServiceManager.M3AClient.ClanAccess != null) 
		{
			ServiceManager.M3AClient.ClanAccess.AcceptPlayer(playerId, Util.SafeAction(callback)); 
		}
		else
		{
			Util.SafeInvoke(callback, _noClanPlayerAccess);
		}
	}
	
	public void DeclinePlayer(string playerId, Action<ClanPlayerResult> callback)
	{ 
		if (ServiceManager.M3AClient.ClanAccess != null) 
		{ 
			ServiceManager.M3AClient.ClanAccess.DeclinePlayer(playerId, Util.SafeAction(callback)); 
		}
		else
		{
			Util.SafeInvoke(callback, _noClanPlayerAccess);
		}
	}
	
	public void KickPlayer(string playerId, Action<ClanPlayerResult> callback)
	{ 
		if (ServiceManager.M3AClient.ClanAccess != null) 
		{ 
			ServiceManager.M3AClient.ClanAccess.KickPlayer(playerId, Util.SafeAction(callback)); 
		}
		else
		{
			Util.SafeInvoke(callback, _noClanPlayerAccess);
		}
	}
	
	public void BanPlayer(string playerId, Action<ClanPlayerResult> callback)
	{ 
		if (ServiceManager.M3AClient.ClanAccess != null) 
		{ 
			ServiceManager.M3AClient.ClanAccess.BanPlayer(playerId, Util.SafeAction(callback)); 
		}
		else
		{
			Util.SafeInvoke(callback, _noClanPlayerAccess);
		}
	}
	
	public void UnbanPlayer(string playerId, Action<ClanPlayerResult> callback)
	{ 
		if (ServiceManager.M3AClient.ClanAccess != null) 
		{ 
			ServiceManager.M3AClient.ClanAccess.UnbanPlayer(playerId, Util.SafeAction(callback)); 
		}
		else
		{
			Util.SafeInvoke(callback, _noClanPlayerAccess);
		}
	}
	
	public void PromotePlayer(string playerId, ClanRank rank, Action<ClanPlayerResult> callback)
	{ 
		if (ServiceManager.M3AClient.ClanAccess != null) 
		{ 
			// The rank is sent as the integer value of the ClanRank enum.
			ServiceManager.M3AClient.ClanAccess.PromotePlayer(playerId, (int)rank, Util.SafeAction(callback)); 
		}
		else
		{
			Util.SafeInvoke(callback, _noClanPlayerAccess);
		}
	}
	
	public void DemotePlayer(string playerId, ClanRank rank, Action<ClanPlayerResult> callback)
	{ 
		if (ServiceManager.M3AClient.ClanAccess != null) 
		{ 
			ServiceManager.M3AClient.ClanAccess.DemotePlayer(playerId, (int)rank, Util.SafeAction(callback));
		}
		else
		{
			Util.SafeInvoke(callback, _noClanPlayerAccess);
		}
	}
	
	#endregion
	
	#region implementation

	/// <summary>
	/// PlayerState key for the pending-update flag.
	/// </summary>
	const string PENDING_PLAYER_CHANGE = "clan_player_change";

	ClanUpdateResult _noClanUpdateAccess = new ClanUpdateResult(ClanError.NotConnected);
	ClanSearchResult _noClanSearchAccess = new ClanSearchResult(ClanError.NotConnected);
	ClanPlayerResult _noClanPlayerAccess = new ClanPlayerResult(ClanError.NotConnected);

	/// <summary>
	/// Seconds between checks of the pending flag.
	/// </summary>
	const float UPDATE_TIMING = 5;
	/// <summary>
	/// Starts at zero, so the first Update checks the flag at once.
	/// </summary>
	float _nextUpdate;

	void Update()
	{
		float time = Time.time;

		if (time >= _nextUpdate)
		{
			if (PlayerState.GetBool(PENDING_PLAYER_CHANGE))
			{
				// The flag is cleared before the request is sent, so a world event during the
				// request sets it again and is sent on a later check. On error the callback
				// restores the flag, which gives a retry about five seconds later.
				PlayerState.SetValue(PENDING_PLAYER_CHANGE, false);

				UpdatePlayer(result =>
				{
					if (result.error != null)
					{
						PlayerState.SetValue(PENDING_PLAYER_CHANGE, true);
					}
				});
			}

			// The timer moves on whether or not a request was sent. For example, a check at time
			// 12 makes the next one due at 17.
			_nextUpdate = time + UPDATE_TIMING;
		}
	}

	/// <summary>
	/// The event payload is ignored; any registered event just marks the player as needing an
	/// update.
	/// </summary>
	void updatePlayer(object obj)
	{
    	PlayerState.SetValue(PENDING_PLAYER_CHANGE, true);
	}

	#endregion
}
