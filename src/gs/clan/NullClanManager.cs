/*
 * Answers as a clan manager with no server: event subscriptions are dropped, getters return null,
 * false or fresh empty dictionaries, and create and search call failure at once with
 * NotConnectedError, so failure must not be null there.
 */
using System;
using System.Collections.Generic;

namespace gs.clan
{
	/// <summary>
	/// Stands in for the clans while they are switched off: the player is in no clan, and every
	/// request fails as not connected.
	/// </summary>
	public class NullClanManager : ClanManager
	{
		private const string MESSAGE = "clans are switched off";

		/// <summary>
		/// Empty accessors drop every handler, so none of these events ever fires.
		/// </summary>
		public event EventHandler<ClanManagerEventArgs> OnConnect { add { } remove { } }
		public event EventHandler<ClanManagerEventArgs> OnDisconnect { add { } remove { } }
		public event EventHandler<ClanManagerEventArgs> OnUserIdChange { add { } remove { } }
		public event EventHandler<ClanManagerEventArgs> OnSyncStart { add { } remove { } }
		public event EventHandler<ClanManagerEventArgs> OnSyncFail { add { } remove { } }
		public event EventHandler<ClanManagerEventArgs> OnSyncSuccess { add { } remove { } }

		public bool syncing { get { return false; } }
		public string userId { get { return null; } }
		/// <summary>
		/// A new empty dictionary on each read, so anything added to it is lost.
		/// </summary>
		public IDictionary<string, object> bans { get { return new Dictionary<string, object>(); } }
		public IDictionary<string, object> invites { get { return new Dictionary<string, object>(); } }
		public IDictionary<string, object> requests { get { return new Dictionary<string, object>(); } }
		public Clan currentClan { get { return null; } }

		public void create(string name, Action<IDictionary<string, object>> success, Action<APIError> failure)
		{
			create(name, null, success, failure);
		}

		public void create(string name, IDictionary<string, object> data, Action<IDictionary<string, object>> success, Action<APIError> failure)
		{
			// failure runs before create returns; success is never called.
			failure(new NotConnectedError(MESSAGE));
		}

		public void search(IList<object> filters, IList<object> ordering, int limit, int offset, Action<IDictionary<string, object>> success, Action<APIError> failure)
		{
			failure(new NotConnectedError(MESSAGE));
		}

		/// <summary>
		/// Does nothing: no sync event fires and syncing stays false.
		/// </summary>
		public void syncUser()
		{
		}

		public APIError mapErrorCode(IDictionary<string, object> err)
		{
			return new NotConnectedError(MESSAGE);
		}

		public void flush()
		{
		}

		public Clan createLocal(IDictionary<string, object> clan)
		{
			// Callers get null rather than a Clan.
			return null;
		}
	}
}
