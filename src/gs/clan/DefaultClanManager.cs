using System;
using System.Collections.Generic;
using gs.data;

namespace gs.clan
{
	/// <summary>
	/// The player's clan through the game's server: syncUser asks which clan the player is in and,
	/// at the answer's frame, raises OnConnect or OnDisconnect when that changes. Every clan op that
	/// succeeds resyncs before its success is called. The first sync is GS.Init's.
	/// </summary>
	public class DefaultClanManager : ClanManager
	{
		private Client _client;

		public DefaultClanManager(Client client)
		{
			_client = client;
		}

		public event EventHandler<ClanManagerEventArgs> OnConnect;
		public event EventHandler<ClanManagerEventArgs> OnDisconnect;
		public event EventHandler<ClanManagerEventArgs> OnUserIdChange;
		public event EventHandler<ClanManagerEventArgs> OnSyncStart;
		public event EventHandler<ClanManagerEventArgs> OnSyncFail;
		public event EventHandler<ClanManagerEventArgs> OnSyncSuccess;

		public bool syncing { get; private set; }

		public string userId { get { return _client.ClientId; } }

		public IDictionary<string, object> bans { get; private set; }

		public IDictionary<string, object> invites { get; private set; }

		public IDictionary<string, object> requests { get; private set; }

		public Clan currentClan { get; private set; }

		public void create(string name, Action<IDictionary<string, object>> success, Action<APIError> failure)
		{
			create(name, null, success, failure);
		}

		public void create(string name, IDictionary<string, object> data, Action<IDictionary<string, object>> success, Action<APIError> failure)
		{
			Call("clan.create", Data.Obj("name", name, "data", data), success, failure);
		}

		/// <summary>
		/// The answer's "clans" holds Clan objects.
		/// </summary>
		public void search(IList<object> filters, IList<object> ordering, int limit, int offset, Action<IDictionary<string, object>> success, Action<APIError> failure)
		{
			Call("clan.search", Data.Obj("filters", filters, "ordering", ordering, "limit", limit, "offset", offset), (IDictionary<string, object> r) =>
			{
				List<object> clans = new List<object>();
				foreach (object clan in Data.Get<IList<object>>(r, "clans"))
				{
					clans.Add(createLocal(Data.As(clan)));
				}
				r["clans"] = clans;
				if (success != null) success(r);
			}, failure);
		}

		public void syncUser()
		{
			syncUser(null);
		}

		private void syncUser(Action then)
		{
			syncing = true;
			raise(OnSyncStart);
			_client.Send("clan.user", null, (IDictionary<string, object> response) =>
			{
				synced(Data.Get<IDictionary<string, object>>(response, "r"));
				if (then != null) then();
			});
		}

		private void synced(IDictionary<string, object> r)
		{
			syncing = false;
			if (r == null)
			{
				raise(OnSyncFail);
				return;
			}
			bans = Data.Get<IDictionary<string, object>>(r, "bans");
			invites = Data.Get<IDictionary<string, object>>(r, "invites");
			requests = Data.Get<IDictionary<string, object>>(r, "requests");
			IDictionary<string, object> clan = Data.Get<IDictionary<string, object>>(r, "clan");
			Clan before = currentClan;
			if (clan == null)
			{
				currentClan = null;
			}
			else if (before != null && before.id == Data.Get<string>(clan, "id"))
			{
				((DefaultClan)before).Refresh(clan);
			}
			else
			{
				currentClan = createLocal(clan);
			}
			raise(OnSyncSuccess);
			if (before != null && (currentClan == null || currentClan.id != before.id))
			{
				raise(OnDisconnect);
			}
			if (currentClan != null && currentClan != before)
			{
				raise(OnConnect);
			}
		}

		/// <summary>
		/// The server's error code picks the error type.
		/// </summary>
		public APIError mapErrorCode(IDictionary<string, object> err)
		{
			string message = Data.Opt(err, "message", "unknown error");
			switch (Data.Opt(err, "code", string.Empty))
			{
				case "NOT_CONNECTED":
					return new NotConnectedError(message);
				case "ALREADY_CONNECTED":
					return new AlreadyConnectedError(message);
				case "ALREADY_IN_CLAN":
					return new AlreadyInClanError(message);
				default:
					return new APIError(message);
			}
		}

		/// <summary>
		/// Every change is sent at once, so there is nothing to flush.
		/// </summary>
		public void flush()
		{
		}

		public Clan createLocal(IDictionary<string, object> clan)
		{
			return new DefaultClan(this, clan);
		}

		/// <summary>
		/// Sends a clan op; every success is followed by a sync, as it may change the player's clan,
		/// and success is called once the sync is answered.
		/// </summary>
		public void Call(string op, IDictionary<string, object> args, Action<IDictionary<string, object>> success, Action<APIError> failure)
		{
			_client.Send(op, args, (IDictionary<string, object> response) =>
			{
				if (Data.Opt(response, "status", false))
				{
					syncUser(() =>
					{
						if (success != null) success(Data.Get<IDictionary<string, object>>(response, "r"));
					});
				}
				else if (failure != null)
				{
					failure(mapErrorCode(Data.Get<IDictionary<string, object>>(response, "_error")));
				}
			});
		}

		private void raise(EventHandler<ClanManagerEventArgs> handler)
		{
			if (handler != null)
			{
				handler(this, new ClanManagerEventArgs());
			}
		}
	}
}
