/*
 * Adapts the gs clan SDK's ClanManager to the game's ClanModel types: queries are built as string
 * expressions, SDK clans are converted to models, and SDK success and failure callbacks become
 * ClanPlayerResult, ClanSearchResult or ClanUpdateResult values carrying a ClanError. The player's
 * own clan is converted lazily by the Clan property and cached until a connect, disconnect or
 * clan-change event, Enable or Disable clears the cache; each rebuild raises MyClanUpdatedEvent
 * and syncs player ids with PlayerDisplayDataTracker. Clans returned by searches are kept in a
 * table so Join can find them by id. Disable swaps in a NullClanManager until Enable restores the
 * real one.
 */
namespace LANVANIA.GameServices
{
	using gs;
	using gs.clan;
	using System.Collections.Generic;
	using System.Text;

	// Wraps the GS SDK and provides higher level of abstraction.
	public class ClanManagerAccess
	{
		/// <summary>
		/// Added only when browsing, limiting results to clans whose joinPermission is 0.
		/// </summary>
		private const string FILTER_PERMS = "d.joinPermission = 0";
		/// <summary>
		/// Sorts by the length of d.players, largest first, so name and browse searches list the
		/// most populated clans first.
		/// </summary>
		private const string DEFAULT_ORDER = "poly_length(d.players) desc";

		private const string PLAYERDATA_MAXLEVEL = "maxLevel"; // Must match the name listed on the playerData collection
		private const string PLAYERDATA_WEIGHT1 = "weight1"; // Must match the name listed on the playerData collection

		/// <summary>
		/// 31536000000 is 365 × 86,400,000, the number of milliseconds in 365 days; it is passed as
		/// the duration to the SDK's ban call.
		/// </summary>
		private const long BAN_DURATION = 31536000000; // A year roughly

		/// <summary>
		/// Every call goes through this manager; while disabled it holds a NullClanManager.
		/// </summary>
		private ClanManager _clanManager;

		/// <summary>
		/// Holds the real manager while disabled; null means enabled, which is what IsEnabled
		/// reports.
		/// </summary>
		private ClanManager _swappedClanManager;

		/// <summary>
		/// SDK clan objects from the latest search plus any fetches, keyed by clan id; Join can
		/// only act on clans held here.
		/// </summary>
		private Dictionary<string, gs.clan.Clan> _trackedClans;

		/// <summary>
		/// Cached conversion of the current clan; null until the Clan getter rebuilds it, and reset
		/// by the event handlers, Enable, Disable and a NotConnected leave failure.
		/// </summary>
		private ClanModel _clanModel;
		/// <summary>
		/// Member and pending player ids currently registered with PlayerDisplayDataTracker, kept
		/// to diff against the next rebuild.
		/// </summary>
		private HashSet<string> _ids;

		private static System.Action drr;

		/// <summary>
		/// Starts enabled: Enable subscribes to the manager's connect and disconnect events and to
		/// the current clan's OnChange if there is a clan.
		/// </summary>
		public ClanManagerAccess(ClanManager clanManager)
		{
			_clanManager = clanManager;
			_trackedClans = new Dictionary<string, gs.clan.Clan>();
			_ids = new HashSet<string>();
			Enable();
		}

		public bool IsEnabled { get { return _swappedClanManager == null; } }
		public bool HasClan { get { return _clanManager.currentClan != null; } }

		// Translate currentClan into ClanModel and cache it.
		// Update the display data tracking if the player ids have changed.
		public ClanModel Clan
		{
			get
			{
				// Don't generate the clanModel if it has already been generated
				if (_clanModel == null)
				{
					// The previous id set is kept so only changes reach the tracker; _ids is reset
					// even when there is no clan, so the next successful build treats every id as
					// new.
					HashSet<string> oldIds = _ids;
					_ids = new HashSet<string>();

					// With no current clan the conversion returns null, nothing is cached and the
					// getter converts again on each access.
					_clanModel = convertFromClan(_clanManager.currentClan);
					if (_clanModel != null)
					{
						// _clanModel is assigned before this event fires, so handlers that read
						// Clan get the cached model instead of starting another rebuild.
						ServiceManager.ClanService.MyClanUpdatedEvent.Invoke();

						// Update the display data if the ids are different
						_ids.UnionWith(_clanModel.ClanPlayers.Keys);
						_ids.UnionWith(_clanModel.PendingPlayers.Keys);
						// Example: old ids {a, b} and new ids {b, c} give register = {c}, and the
						// ExceptWith below leaves {a} in oldIds to unregister.
						HashSet<string> shouldRegister = new HashSet<string>(_ids);
						shouldRegister.ExceptWith(oldIds);
						string[] register = GetIds(shouldRegister);

						// Clear out the clan tracking
						oldIds.ExceptWith(_ids);
						// Unregister all IDs no longer in our clan and register all new ids
						ServiceManager.PlayerDisplayDataTracker.UnregisterIds(oldIds);
						ServiceManager.PlayerDisplayDataTracker.RegisterIds(register);
						// Trigger the fetch on the data
						ServiceManager.PlayerDisplayDataTracker.Fetch(register, () => { });
					}
				}
				return _clanModel;
			}
		}

		// Subscribe to Connect, Disconnect and OnChange events.
		public void Enable()
		{
			// Restores the real manager first so the subscriptions below attach to it and not to
			// the NullClanManager.
			if (_swappedClanManager != null)
			{
				_clanManager = _swappedClanManager;
				_swappedClanManager = null;
			}
			// Clears the cache so the next Clan read converts the restored manager's clan.
			_clanModel = null;
			_clanManager.OnConnect += connectedDelegate;
			_clanManager.OnDisconnect += disconnectedDelegate;
			if (HasClan)
			{
				_clanManager.currentClan.OnChange += currentClanChangeDelegate;
			}
		}

		// Unsubscribe to Connect, Disconnect and OnChange events.
		public void Disable()
		{
			// On a second Disable the already saved real manager is kept, since _clanManager then
			// holds the NullClanManager.
			if (_swappedClanManager == null)
			{
				_swappedClanManager = _clanManager;
			}
			else
			{
				Log.Warning(this, "Clan was already in a disabled state, and you are trying to disable it again");
			}
			// While already disabled, these unsubscribe from the NullClanManager held in
			// _clanManager.
			_clanManager.OnConnect -= connectedDelegate;
			_clanManager.OnDisconnect -= disconnectedDelegate;
			_clanModel = null;
			if (HasClan)
			{
				_clanManager.currentClan.OnChange -= currentClanChangeDelegate;
			}
			// Later calls go to this placeholder instead of the saved SDK manager until Enable
			// swaps that one back.
			_clanManager = new NullClanManager();
		}

		// Create a new clan with the provided input.
		public void Create(ClanModel clan, System.Action<ClanUpdateResult> callback)
		{
			// Success reports a placeholder ClanModel built from "temp" rather than data from the
			// response; any SDK failure maps to InvalidState.
			System.Action<IDictionary<string, object>> onSucccess = delegate (IDictionary<string, object> data)
			{
				callback(new ClanUpdateResult(new ClanModel("temp")));
			};
			System.Action<APIError> onFailure = delegate (APIError error)
			{
				callback(new ClanUpdateResult(ClanError.InvalidState));
			};
			// The clan name is passed on its own as well as inside the props built by
			// convertFromModel.
			_clanManager.create(clan.ClanName, convertFromModel(clan), onSucccess, onFailure);
		}

		// Search clans by name, region and join permission.
		public void Search(string input, string region, bool browse, System.Action<ClanSearchResult> callback)
		{
			// Only clauses whose inputs are given are added, so a null input and region with
			// browse false send an empty expression list.
			List<object> queryExpressions = new List<object>();
			if (browse)
			{
				queryExpressions.Add(FILTER_PERMS);
			}
			if (input != null)
			{
				// Lowercases the input to match lower(d.name) and wraps it in % for a substring
				// match; e.g. Bob's becomes lower(d.name) LIKE '%bob\'s%'.
				queryExpressions.Add(string.Format("lower(d.name) LIKE '%{0}%'", escapeLiteral(input.ToLower())));
			}
			if (region != null)
			{
				// The region is parsed by name into the Region enum and sent as its integer;
				// Enum.Parse throws for a name that is not a member.
				queryExpressions.Add(string.Format("d.region = {0}", (int)System.Enum.Parse(typeof(Region), region)));
			}
			List<object> sortExpressions = new List<object>();
			sortExpressions.Add(DEFAULT_ORDER);
			// Only the first 10 matches are requested, starting at offset 0.
			int limit = 10;
			int offset = 0;

			System.Action<IDictionary<string, object>> onSucccess = delegate (IDictionary<string, object> data)
			{
				// processSearchData replaces _trackedClans with these results, so clans from
				// earlier searches stop being joinable.
				callback(processSearchData(data));
			};
			System.Action<APIError> onFailure = delegate (APIError error)
			{
				callback(new ClanSearchResult(ClanError.InvalidState));
			};
			_clanManager.search(queryExpressions, sortExpressions, limit, offset, onSucccess, onFailure);
		}

		// Search clans by their ids.
		public void Search(List<string> ids, System.Action<ClanSearchResult> callback)
		{
			List<object> queryExpressions = new List<object>();
			// Builds one parenthesized OR clause matching ids by suffix; e.g. ["a", "b"] gives
			// (meta().id like '%a' or meta().id like '%b'), and an empty list gives ().
			StringBuilder builder = new StringBuilder();
			builder.Append("(");
			for (int i = 0; i < ids.Count; i++)
			{
				if (i != 0) { builder.Append(" or "); }
				builder.Append(string.Format("meta().id like '%{0}'", escapeLiteral(ids[i])));
			}
			builder.Append(")");
			queryExpressions.Add(builder.ToString());
			List<object> sortExpressions = new List<object>();
			// Requests up to 100 clans with no sort order.
			int limit = 100;
			int offset = 0;

			System.Action<IDictionary<string, object>> onSucccess = delegate (IDictionary<string, object> data)
			{
				callback(processSearchData(data));
			};
			System.Action<APIError> onFailure = delegate (APIError error)
			{
				callback(new ClanSearchResult(ClanError.InvalidState));
			};
			_clanManager.search(queryExpressions, sortExpressions, limit, offset, onSucccess, onFailure);
		}

		// Searches the database for a clan with the provided information.
		public void Fetch(string clanId, System.Action<ClanSearchResult> callback)
		{
			// Only the first element of "clans" is used, and only when it is an SDK clan; anything
			// else reports NotFound.
			System.Action<IDictionary<string, object>> onSucccess = delegate (IDictionary<string, object> data)
			{
				if (data.ContainsKey("clans"))
				{
					List<object> clans = data["clans"] as List<object>;
					if (clans != null && clans.Count > 0 && clans[0] is gs.clan.Clan)
					{
						gs.clan.Clan clan = clans[0] as gs.clan.Clan;
						// Unlike processSearchData, this adds to _trackedClans without clearing
						// it, so the fetched clan stays joinable alongside earlier search results.
						_trackedClans[clan.id] = clan;
						ClanModel clanModel = convertFromClan(clan);
						if (clanModel != null)
						{
							Log.Debug(this, "Adding clan: " + clan.id);
						}
						callback(new ClanSearchResult(new List<ClanModel> { clanModel }));
					}
					else
					{
						callback(new ClanSearchResult(ClanError.NotFound));
					}
				}
				else
				{
					callback(new ClanSearchResult(ClanError.NotFound));
				}
			};
			System.Action<APIError> onFailure = delegate (APIError error)
			{
				callback(new ClanSearchResult(ClanError.InvalidState));
			};
			List<object> queryExpressions = new List<object>();
			// Matches the escaped id wrapped as id('clan:...'), asking for at most one result with
			// no sort.
			queryExpressions.Add(string.Format("meta().id like id('clan:{0}')", escapeLiteral(clanId)));
			_clanManager.search(queryExpressions, new List<object>(), 1, 0, onSucccess, onFailure);
		}

		// Joins a given clan
		public void Join(string clanId, System.Action<ClanPlayerResult> callback)
		{
			// The SDK clan object is needed to call join, so the id must come from a prior Search
			// or Fetch; otherwise the result is NotFound.
			if (_trackedClans.ContainsKey(clanId))
			{
				gs.clan.Clan clan = _trackedClans[clanId];
				System.Action<IDictionary<string, object>> onSucccess = delegate (IDictionary<string, object> data)
				{
					callback(new ClanPlayerResult());
				};
				System.Action<APIError> onFailure = delegate (APIError error)
				{
					// These errors mean local state lags the server, so syncUser resynchronizes
					// it; the caller still receives InvalidState.
					if (error is AlreadyInClanError || error is AlreadyConnectedError)
					{
						_clanManager.syncUser();
					}
					callback(new ClanPlayerResult(ClanError.InvalidState));
				};
				// playerData attaches the player's max level and weight1 value to the membership.
				clan.join(playerData(), onSucccess, onFailure);
			}
			else
			{
				Log.Debug(this, "No Clan to join!");
				callback(new ClanPlayerResult(ClanError.NotFound));
			}
		}

		// Leaves the current clan
		public void Leave(System.Action<ClanPlayerResult> callback)
		{
			if (_clanManager.currentClan != null)
			{
				System.Action<IDictionary<string, object>> onSucccess = delegate (IDictionary<string, object> data)
				{
					callback(new ClanPlayerResult());
				};
				System.Action<APIError> onFailure = delegate (APIError error)
				{
					// NotConnected means the local clan is stale, so the cache is dropped and the
					// user resynced before InvalidState is reported.
					if (error is NotConnectedError)
					{
						_clanModel = null;
						_clanManager.syncUser();
					}
					callback(new ClanPlayerResult(ClanError.InvalidState));
				};
				_clanManager.currentClan.leave(onSucccess, onFailure);
			}
			else
			{
				Log.Debug(this, "No Clan to leave!");
				callback(new ClanPlayerResult(ClanError.NotFound));
			}
		}

		/// <summary>
		/// Invites by client id with null as the second argument; failures are classified by
		/// processPlayerAdminFailure, as in the other admin actions.
		/// </summary>
		public void InvitePlayer(string clientId, System.Action<ClanPlayerResult> callback)
		{
			if (_clanManager.currentClan != null)
			{
				_clanManager.currentClan.invite(clientId, null, (s) => {
					callback(new ClanPlayerResult());
				}, (f) =>
				{
					callback(processPlayerAdminFailure(f));
				});
			}
			else
			{
				Log.Debug(this, "No Clan to invite to!");
				callback(new ClanPlayerResult(ClanError.NotFound));
			}
		}

		/// <summary>
		/// Accepts a pending player, passing an empty data object from gs.data.Data.Obj().
		/// </summary>
		public void AcceptPlayer(string clientId, System.Action<ClanPlayerResult> callback)
		{
			if (_clanManager.currentClan != null)
			{
				_clanManager.currentClan.accept(clientId, gs.data.Data.Obj(), (s) => {
					callback(new ClanPlayerResult());
				}, (f) =>
				{
					callback(processPlayerAdminFailure(f));
				});
			}
			else
			{
				Log.Debug(this, "No Clan to invite to!");
				callback(new ClanPlayerResult(ClanError.NotFound));
			}
		}

		public void DeclinePlayer(string clientId, System.Action<ClanPlayerResult> callback)
		{
			if (_clanManager.currentClan != null)
			{
				_clanManager.currentClan.decline(clientId, (s) => {
					callback(new ClanPlayerResult());
				}, (f) =>
				{
					callback(processPlayerAdminFailure(f));
				});
			}
			else
			{
				Log.Debug(this, "No Clan to invite to!");
				callback(new ClanPlayerResult(ClanError.NotFound));
			}
		}

		public void KickPlayer(string clientId, System.Action<ClanPlayerResult> callback)
		{
			if (_clanManager.currentClan != null)
			{
				_clanManager.currentClan.kick(clientId, (s) => {
					callback(new ClanPlayerResult());
				}, (f) =>
				{
					callback(processPlayerAdminFailure(f));
				});
			}
			else
			{
				Log.Debug(this, "No Clan to invite to!");
				callback(new ClanPlayerResult(ClanError.NotFound));
			}
		}

		/// <summary>
		/// The rank is checked against the Rank enum before the clan check, so an undefined rank
		/// reports InvalidState even when there is no clan.
		/// </summary>
		public void PromotePlayer(string clientId, int rank, System.Action<ClanPlayerResult> callback)
		{
			if (System.Enum.IsDefined(typeof(Rank), rank))
			{
				if (_clanManager.currentClan != null)
				{
					_clanManager.currentClan.promote(clientId, (Rank)rank, (s) => {
						callback(new ClanPlayerResult());
					}, (f) =>
					{
						callback(processPlayerAdminFailure(f));
					});
				}
				else
				{
					Log.Debug(this, "No Clan to invite to!");
					callback(new ClanPlayerResult(ClanError.NotFound));
				}
			}
			else
			{
				callback(new ClanPlayerResult(ClanError.InvalidState));
			}
		}

		/// <summary>
		/// Same order as PromotePlayer: rank validity first, then the current clan.
		/// </summary>
		public void DemotePlayer(string clientId, int rank, System.Action<ClanPlayerResult> callback)
		{
			if (System.Enum.IsDefined(typeof(Rank), rank))
			{
				if (_clanManager.currentClan != null)
				{
					_clanManager.currentClan.demote(clientId, (Rank)rank, (s) => {
						callback(new ClanPlayerResult());
					}, (f) =>
					{
						callback(processPlayerAdminFailure(f));
					});
				}
				else
				{
					Log.Debug(this, "No Clan to invite to!");
					callback(new ClanPlayerResult(ClanError.NotFound));
				}
			}
			else
			{
				callback(new ClanPlayerResult(ClanError.InvalidState));
			}
		}

		/// <summary>
		/// Bans for BAN_DURATION with null as the extra argument.
		/// </summary>
		public void BanPlayer(string clientId, System.Action<ClanPlayerResult> callback)
		{
			if (_clanManager.currentClan != null)
			{
				_clanManager.currentClan.ban(clientId, BAN_DURATION, null, (s) => {
					callback(new ClanPlayerResult());
				}, (f) =>
				{
					callback(processPlayerAdminFailure(f));
				});
			}
			else
			{
				Log.Debug(this, "No Clan to invite to!");
				callback(new ClanPlayerResult(ClanError.NotFound));
			}
		}

		public void UnbanPlayer(string clientId, System.Action<ClanPlayerResult> callback)
		{
			if (_clanManager.currentClan != null)
			{
				_clanManager.currentClan.unban(clientId, (s) => {
					callback(new ClanPlayerResult());
				}, (f) =>
				{
					callback(processPlayerAdminFailure(f));
				});
			}
			else
			{
				Log.Debug(this, "No Clan to invite to!");
				callback(new ClanPlayerResult(ClanError.NotFound));
			}
		}

		/// <summary>
		/// Sends the converted model as the clan's new properties; a failure whose message contains
		/// "auth" becomes NotAuthorized, any other InvalidState.
		/// </summary>
		public void ChangeClan(ClanModel clan, System.Action<ClanUpdateResult> callback)
		{
			if (_clanManager.currentClan != null)
			{
				System.Action<IDictionary<string, object>> onSucccess = delegate (IDictionary<string, object> data)
				{
					callback(new ClanUpdateResult(new ClanModel("temp")));
				};
				System.Action<APIError> onFailure = delegate (APIError error)
				{
					ClanUpdateResult result = null;
					if (error.Message.Contains("auth"))
					{
						result = new ClanUpdateResult(ClanError.NotAuthorized);
					}
					else
					{
						result = new ClanUpdateResult(ClanError.InvalidState);
					}
					callback(result);
				};
				_clanManager.currentClan.change(convertFromModel(clan), onSucccess, onFailure);
			}
			else
			{
				Log.Debug(this, "No Clan to invite to!");
				callback(new ClanUpdateResult(ClanError.NotFound));
			}
		}

		/// <summary>
		/// Copies the set into an array sized to its count, in the set's enumeration order; an
		/// empty set gives an empty array.
		/// </summary>
		public string[] GetIds(HashSet<string> target)
		{
			string[] ids = new string[target.Count];
			int offset = 0;
			foreach (string id in target)
			{
				if (offset < ids.Length)
				{
					ids[offset] = id;
					offset++;
				}
			}
			return ids;
		}

		/// <summary>
		/// Classifies by substring of the message, checking "found" before "auth", so "not found"
		/// and a message containing both words give PlayerNotFound; anything else is InvalidState.
		/// </summary>
		private ClanPlayerResult processPlayerAdminFailure(APIError error)
		{
			ClanPlayerResult result = null;
			if (error.Message.Contains("found"))
			{
				result = new ClanPlayerResult(ClanError.PlayerNotFound);
			}
			else if (error.Message.Contains("auth"))
			{
				result = new ClanPlayerResult(ClanError.NotAuthorized);
			}
			else
			{
				result = new ClanPlayerResult(ClanError.InvalidState);
			}
			return result;
		}

		/// <summary>
		/// Pushes fresh playerData to the current clan with null as the first argument, so the
		/// maxLevel that convertToPlayerModel reads reflects the player's progress.
		/// </summary>
		public void UpdatePlayer(System.Action<ClanPlayerResult> callback)
		{
			if (_clanManager.currentClan != null)
			{
				_clanManager.currentClan.update(null, playerData(), (s) => {
					callback(new ClanPlayerResult());
				}, (f) =>
				{
					callback(new ClanPlayerResult(ClanError.InvalidState));
				});
			}
			else
			{
				Log.Debug(this, "No Clan to update!");
				callback(new ClanPlayerResult(ClanError.NotFound));
			}
		}

		/// <summary>
		/// The current clan may differ after a connection, so the cache is dropped and OnChange is
		/// subscribed on whatever currentClan is now.
		/// </summary>
		private void connectedDelegate(object sender, ClanManagerEventArgs args)
		{
			_clanModel = null;
			ServiceManager.ClanService.MyClanUpdatedEvent.Invoke();
			if (_clanManager.currentClan != null)
			{
				_clanManager.currentClan.OnChange += currentClanChangeDelegate;
			}
			else
			{
				Log.Error(this, "there is no current clan when handling a connection - we should have the clan by now");
			}
		}

		/// <summary>
		/// Drops the cache and notifies listeners; the next Clan read converts whatever currentClan
		/// is then.
		/// </summary>
		private void disconnectedDelegate(object sender, ClanManagerEventArgs args)
		{
			_clanModel = null;
			ServiceManager.ClanService.MyClanUpdatedEvent.Invoke();
		}

		/// <summary>
		/// Any change to the current clan invalidates the cached model, so the next Clan read
		/// rebuilds it and diffs the tracked ids again.
		/// </summary>
		private void currentClanChangeDelegate(object sender, ClanEventArgs args)
		{
			_clanModel = null;
			ServiceManager.ClanService.MyClanUpdatedEvent.Invoke();
		}

		// Escapes a value for use inside a quoted query string literal.
		private static string escapeLiteral(string value)
		{
			if (value == null)
			{
				return value;
			}
			// Backslashes are doubled before quotes are escaped, since in the other order the
			// backslash added before each quote would be doubled too; e.g. O'Neil becomes O\'Neil
			// and a\b becomes a\\b.
			return value.Replace("\\", "\\\\").Replace("'", "\\'");
		}

		/// <summary>
		/// Builds the property map sent by Create and ChangeClan: enums go as ints, description is
		/// always empty, visibility is fixed at 1 and language is included only when set.
		/// </summary>
		private IDictionary<string, object> convertFromModel(ClanModel model)
		{
			Dictionary<string, object> props = new Dictionary<string, object>();
			props["image"] = model.Badge;
			props["name"] = model.ClanName;
			props["motto"] = model.Motto;
			props["description"] = string.Empty;
			if (model.Language != null)
			{
				props["language"] = model.Language;
			}
			props["region"] = (int)model.Region;
			props["joinPermission"] = (int)model.JoinPermissions;
			props["visibility"] = 1;
			return props;
		}

		/// <summary>
		/// Returns null for a null clan; otherwise copies the display fields and casts the SDK's
		/// integer region and joinPermission to the game enums.
		/// </summary>
		private ClanModel convertFromClan(gs.clan.Clan clan)
		{
			ClanModel clanModel = null;
			if (clan != null)
			{
				clanModel = new ClanModel(clan.id);
				clanModel.Blacklist = new Dictionary<string, int>();
				clanModel.ClanName = clan.displayName;
				clanModel.Badge = clan.displayImage;
				clanModel.CreationTimeUTC = clan.createdAt;
				clanModel.Language = clan.language;
				clanModel.Motto = clan.motto;
				clanModel.Region = (ClanRegion)clan.region;
				clanModel.UniqueID = clan.id;
				clanModel.JoinPermissions = (ClanJoinPermission)clan.joinPermission;
				// AverageLevel is the mean of the members' MaxLevel; e.g. levels 10, 20 and 30
				// give 20. With no members it is not assigned and keeps ClanModel's default.
				float levelTotal = 0;
				foreach (KeyValuePair<string, object> pair in clan.players)
				{
					clanModel.ClanPlayers[pair.Key] = convertToPlayerModel(clan.id, pair.Key, pair.Value);
					levelTotal += clanModel.ClanPlayers[pair.Key].MaxLevel;
				}
				if (clanModel.ClanPlayers.Count > 0)
				{
					clanModel.AverageLevel = levelTotal / clanModel.ClanPlayers.Count;
				}
				foreach (KeyValuePair<string, object> pair in clan.pending)
				{
					// Pending players are converted with a null clan id, so their join time and
					// rank are not read.
					clanModel.PendingPlayers[pair.Key] = convertToPlayerModel(null, pair.Key, pair.Value);
				}
			}
			return clanModel;
		}

		/// <summary>
		/// Entries that are not a Dictionary&lt;string, object&gt; give a model with only the two
		/// ids set; Active and the other fields are set only for dictionary entries.
		/// </summary>
		private ClanPlayerModel convertToPlayerModel(string clanId, string id, object obj)
		{
			ClanPlayerModel model = new ClanPlayerModel(clanId, id);
			Dictionary<string, object> props = obj as Dictionary<string, object>;
			if (props != null)
			{
				model.Active = true;

				if (!string.IsNullOrEmpty(clanId))
				{
					model.JoinedTime = gs.data.Data.Opt(props, "joinedAt", 0L);
					// 0 and 3 are the defaults passed to Opt for joinedAt and rank.
					model.Rank = (ClanRank?)gs.data.Data.Opt(props, "rank", 3);
				}

				// The stored level is capped at GameManager.MaxPlayableLevel; e.g. with a cap of
				// 50 a stored 70 becomes 50.
				model.MaxLevel = System.Math.Min(GameManager.MaxPlayableLevel, gs.data.Data.Opt(props, PLAYERDATA_MAXLEVEL, 0));
			}
			return model;
		}

		/// <summary>
		/// The keys must match the names convertToPlayerModel reads back and those listed on the
		/// playerData collection.
		/// </summary>
		private IDictionary<string, object> playerData()
		{
			Dictionary<string, object> props = new Dictionary<string, object>();
			props[PLAYERDATA_MAXLEVEL] = PlayerState.MaxLevelCompleted;
			props[PLAYERDATA_WEIGHT1] = PlayerState.LifetimeLeaves;
			return props;
		}

		/// <summary>
		/// A null result or one without "clans" gives NotFound; otherwise _trackedClans is cleared
		/// and refilled, and each element is cast to an SDK clan, which throws for any other type.
		/// </summary>
		private ClanSearchResult processSearchData(IDictionary<string, object> data)
		{
			if (data != null && data.ContainsKey("clans") == true)
			{
				_trackedClans.Clear();
				List<object> clans = data["clans"] as List<object>;
				List<ClanModel> clanModels = new List<ClanModel>();
				foreach (object clanObj in clans)
				{
					gs.clan.Clan clan = (gs.clan.Clan)clanObj;
					_trackedClans[clan.id] = clan;
					ClanModel clanModel = convertFromClan(clan);
					if (clanModel != null)
					{
						clanModels.Add(clanModel);
						Log.Debug(this, "Adding clan: " + clan.id);
					}
				}
				return new ClanSearchResult(clanModels);
			}
			return new ClanSearchResult(ClanError.NotFound);
		}
	}
}
