/*
 * Clan contract. It holds the player's clan and clan-player models with two update events.
 * Asynchronous calls search, fetch, create and change clans and manage membership, each answering
 * through a result-typed callback.
 */
using System;
using System.Collections.Generic;



public interface IClanService
{
	ClanModel MyClan { get; }

	ClanPlayerModel MyClanPlayer { get; }

	LANVANIAEvent MyClanUpdatedEvent { get; }

	LANVANIAEvent MyClanEventUpdatedEvent { get; }

	/// <summary>
	/// Search has two overloads: free text with a region and a browse flag, or a list of clan IDs;
	/// both answer with ClanSearchResult, as Fetch does.
	/// </summary>
	void Search(string input, string region, bool browse, Action<ClanSearchResult> callback);

	void Search(List<string> ids, Action<ClanSearchResult> callback);
	
	void Fetch(string clanId, Action<ClanSearchResult> callback);

	/// <summary>
	/// Create and Change both take a full ClanModel and answer with ClanUpdateResult, unlike
	/// membership calls, which use ClanPlayerResult.
	/// </summary>
	void Create(ClanModel clan, Action<ClanUpdateResult> callback);

	void Change(ClanModel clan, Action<ClanUpdateResult> callback);

	/// <summary>
	/// UpdatePlayer and Leave take no target, while Join takes the clan.
	/// </summary>
	void UpdatePlayer(Action<ClanPlayerResult> callback);

	void Join(ClanModel clan, Action<ClanPlayerResult> callback);

	void Leave(Action<ClanPlayerResult> callback);

	void AcceptPlayer(string playerId, Action<ClanPlayerResult> callback);

	void BanPlayer(string playerId, Action<ClanPlayerResult> callback);

	/// <summary>
	/// DemotePlayer and PromotePlayer also take the target ClanRank; the other member actions need
	/// only the player ID.
	/// </summary>
	void DemotePlayer(string playerId, ClanRank rank, Action<ClanPlayerResult> callback);

	void DeclinePlayer(string playerId, Action<ClanPlayerResult> callback);

	void InvitePlayer(string playerId, Action<ClanPlayerResult> callback);

	void KickPlayer(string playerId, Action<ClanPlayerResult> callback);

	void PromotePlayer(string playerId, ClanRank rank, Action<ClanPlayerResult> callback);

	void UnbanPlayer(string playerId, Action<ClanPlayerResult> callback);
}
