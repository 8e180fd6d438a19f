/*
 * Declares clan error codes and a manager. The manager connects a user, tracks their bans,
 * invites, requests and current clan, and creates and searches clans. It also syncs the user, maps
 * raw errors to APIError and builds local Clan objects. Six events report connection, user id
 * changes and the start, failure and success of a sync.
 */
using System;
using gs.util;
using gs.id;
using gs.backend;
using System.Collections.Generic;
using gs.connection;

namespace gs.clan
{
	/// <summary>
	/// UNKNOWN is the zero value, so a default ClanErrorCode reads as UNKNOWN.
	/// </summary>
	public enum ClanErrorCode 
	{
		UNKNOWN,
		NOT_CONNECTED,
		ALREADY_CONNECTED,
		NOT_AUTHORIZED,
		NOT_ALLOWED,
		NOT_REQUESTED,
		ALREADY_REQUESTED,
		NOT_INVITED,
		ALREADY_INVITED,
		NOT_BANNED,
		ALREADY_BANNED,
		INVALID_JOIN_PERMISSION,
		CLAN_FULL,
		NOT_FOUND,
		INVALID_ID,
		ALREADY_IN_CLAN
	}

	public interface ClanManager {
		event EventHandler<ClanManagerEventArgs> OnConnect;

		event EventHandler<ClanManagerEventArgs> OnDisconnect;

		event EventHandler<ClanManagerEventArgs> OnUserIdChange;

		event EventHandler<ClanManagerEventArgs> OnSyncStart;

		event EventHandler<ClanManagerEventArgs> OnSyncFail;

		event EventHandler<ClanManagerEventArgs> OnSyncSuccess;

		/// <summary>
		/// syncing is read-only, so callers can check whether a sync is in progress.
		/// </summary>
		bool syncing { get; }

		string userId { get; }

		IDictionary<string, object> bans { get; }

		IDictionary<string, object> invites { get; }

		IDictionary<string, object> requests { get; }

		Clan currentClan { get; }

		/// <summary>
		/// The two create overloads differ only in the extra data dictionary.
		/// </summary>
		void create(string name, Action<IDictionary<string, object>> success, Action<APIError> failure);

		void create(string name, IDictionary<string, object> data, Action<IDictionary<string, object>> success, Action<APIError> failure);

		/// <summary>
		/// filters and ordering are untyped lists; limit and offset are ints for paging.
		/// </summary>
		void search(IList<object> filters, IList<object> ordering, int limit, int offset, Action<IDictionary<string, object>> success, Action<APIError> failure);

		void syncUser();

		/// <summary>
		/// mapErrorCode turns a raw error dictionary into an APIError synchronously.
		/// </summary>
		APIError mapErrorCode(IDictionary<string, object> err);

		void flush();

		/// <summary>
		/// createLocal returns a Clan directly from a dictionary, with no success or failure
		/// callback.
		/// </summary>
		Clan createLocal(IDictionary<string, object> clan);
	}
}
