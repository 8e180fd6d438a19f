/*
 * Keeps one clan's server record in a dictionary that every property reads on each access, so
 * values change only when Refresh swaps in a new record. Each action, the change helpers included,
 * ends in op, which adds the clan's id and a target player as user, then sends "clan." plus the op
 * name through the manager's Call. Call resyncs the player's clan before success runs. By then op
 * refreshes this object from the answer's clan, unless it is the manager's current clan, which the
 * sync itself has refreshed.
 */
using System;
using System.Collections.Generic;
using gs.data;

namespace gs.clan
{
	/// <summary>
	/// A clan as the server last sent it. Every change goes to the server; the clan then takes the
	/// server's answer and raises OnChange.
	/// </summary>
	public class DefaultClan : Clan
	{
		/// <summary>
		/// Sends every op through Call and holds currentClan, which connected and op compare
		/// against.
		/// </summary>
		private DefaultClanManager _manager;
		/// <summary>
		/// Replaced whole by Refresh; all getters read it afresh, so no value is cached between
		/// calls.
		/// </summary>
		private IDictionary<string, object> _data;

		public DefaultClan(DefaultClanManager manager, IDictionary<string, object> data)
		{
			_manager = manager;
			_data = data;
		}

		public event EventHandler<ClanEventArgs> OnChange;

		public string id { get { return Data.Get<string>(_data, "id"); } }
		/// <summary>
		/// Compares ids rather than objects, so a clan built by search with the player's clan id
		/// counts as connected; false while currentClan is null, such as before the first sync.
		/// </summary>
		public bool connected { get { return _manager.currentClan != null && _manager.currentClan.id == id; } }
		public string createdBy { get { return Data.Get<string>(_data, "createdBy"); } }
		/// <summary>
		/// A stored number of any numeric type reads as long; a missing key reads as 0.
		/// </summary>
		public long createdAt { get { return Data.Get<long>(_data, "createdAt"); } }
		public string updatedBy { get { return Data.Get<string>(_data, "updatedBy"); } }
		public long updatedAt { get { return Data.Get<long>(_data, "updatedAt"); } }
		/// <summary>
		/// Reads key name, the key changeName writes; displayImage likewise reads image.
		/// </summary>
		public string displayName { get { return Data.Get<string>(_data, "name"); } }
		public string displayImage { get { return Data.Get<string>(_data, "image"); } }
		public string motto { get { return Data.Get<string>(_data, "motto"); } }
		public string description { get { return Data.Get<string>(_data, "description"); } }
		/// <summary>
		/// Stored as an int; a missing key gives 0 cast to the enum.
		/// </summary>
		public Visibility visibility { get { return (Visibility)Data.Get<int>(_data, "visibility"); } }
		public JoinPermission joinPermission { get { return (JoinPermission)Data.Get<int>(_data, "joinPermission"); } }
		public string language { get { return Data.Get<string>(_data, "language"); } }
		public string country { get { return Data.Get<string>(_data, "country"); } }
		public Region region { get { return (Region)Data.Get<int>(_data, "region"); } }
		/// <summary>
		/// A missing or non-dictionary entry gives a new empty dictionary on each call, so writes
		/// to it are not kept.
		/// </summary>
		public IDictionary<string, object> players { get { return map("players"); } }
		public IDictionary<string, object> pending { get { return map("pending"); } }
		public IDictionary<string, object> banned { get { return map("banned"); } }
		public IDictionary<string, object> data { get { return map("data"); } }

		/// <summary>
		/// No target player: op sends user as null, and obj travels wrapped under data.
		/// </summary>
		public void join(IDictionary<string, object> obj, Action<IDictionary<string, object>> success, Action<APIError> failure) { op("join", null, Data.Obj("data", obj), success, failure); }
		public void leave(Action<IDictionary<string, object>> success, Action<APIError> failure) { op("leave", null, null, success, failure); }
		/// <summary>
		/// Here id is the target player and goes into args as user; op adds the clan's own id under
		/// id.
		/// </summary>
		public void accept(string id, IDictionary<string, object> obj, Action<IDictionary<string, object>> success, Action<APIError> failure) { op("accept", id, Data.Obj("data", obj), success, failure); }
		public void invite(string id, IDictionary<string, object> obj, Action<IDictionary<string, object>> success, Action<APIError> failure) { op("invite", id, Data.Obj("data", obj), success, failure); }
		public void uninvite(string id, Action<IDictionary<string, object>> success, Action<APIError> failure) { op("uninvite", id, null, success, failure); }
		public void decline(string id, Action<IDictionary<string, object>> success, Action<APIError> failure) { op("decline", id, null, success, failure); }
		public void promote(string id, Rank rank, Action<IDictionary<string, object>> success, Action<APIError> failure) { op("promote", id, Data.Obj("rank", (int)rank), success, failure); }
		public void demote(string id, Rank rank, Action<IDictionary<string, object>> success, Action<APIError> failure) { op("demote", id, Data.Obj("rank", (int)rank), success, failure); }
		public void kick(string id, Action<IDictionary<string, object>> success, Action<APIError> failure) { op("kick", id, null, success, failure); }
		public void ban(string id, long duration, IDictionary<string, object> obj, Action<IDictionary<string, object>> success, Action<APIError> failure) { op("ban", id, Data.Obj("duration", duration, "data", obj), success, failure); }
		public void unban(string id, Action<IDictionary<string, object>> success, Action<APIError> failure) { op("unban", id, null, success, failure); }
		public void update(string id, IDictionary<string, object> obj, Action<IDictionary<string, object>> success, Action<APIError> failure) { op("update", id, Data.Obj("data", obj), success, failure); }
		public void updateData(IDictionary<string, object> obj, Action<IDictionary<string, object>> success, Action<APIError> failure) { op("updateData", null, Data.Obj("data", obj), success, failure); }
		public void change(IDictionary<string, object> obj, Action<IDictionary<string, object>> success, Action<APIError> failure) { op("change", null, Data.Obj("data", obj), success, failure); }
		/// <summary>
		/// Each change helper sends one field through change; changeName("Red") sends clan.change
		/// with {"data": {"name": "Red"}, "id": the clan's id, "user": null}.
		/// </summary>
		public void changeName(string name, Action<IDictionary<string, object>> success, Action<APIError> failure) { change(Data.Obj("name", name), success, failure); }
		public void changeImage(string image, Action<IDictionary<string, object>> success, Action<APIError> failure) { change(Data.Obj("image", image), success, failure); }
		public void changeMotto(string motto, Action<IDictionary<string, object>> success, Action<APIError> failure) { change(Data.Obj("motto", motto), success, failure); }
		public void changeDescription(string description, Action<IDictionary<string, object>> success, Action<APIError> failure) { change(Data.Obj("description", description), success, failure); }
		public void changeVisibility(Visibility visibility, Action<IDictionary<string, object>> success, Action<APIError> failure) { change(Data.Obj("visibility", (int)visibility), success, failure); }
		public void changeJoinPermission(JoinPermission joinPermission, Action<IDictionary<string, object>> success, Action<APIError> failure) { change(Data.Obj("joinPermission", (int)joinPermission), success, failure); }
		public void changeLanguage(string language, Action<IDictionary<string, object>> success, Action<APIError> failure) { change(Data.Obj("language", language), success, failure); }
		public void changeCountry(string country, Action<IDictionary<string, object>> success, Action<APIError> failure) { change(Data.Obj("country", country), success, failure); }
		public void changeRegion(Region region, Action<IDictionary<string, object>> success, Action<APIError> failure) { change(Data.Obj("region", (int)region), success, failure); }

		/// <summary>
		/// Takes the server's newer copy of this clan.
		/// </summary>
		public void Refresh(IDictionary<string, object> data)
		{
			// Replaces rather than merges, so keys absent from data read as defaults afterwards.
			_data = data;
			// Raised after the swap so handlers read the new values.
			if (OnChange != null)
			{
				OnChange(this, new ClanEventArgs());
			}
		}

		private void op(string name, string user, Dictionary<string, object> args, Action<IDictionary<string, object>> success, Action<APIError> failure)
		{
			// Ops without a payload pass null; callers otherwise pass a fresh Data.Obj, so adding
			// id and user alters no caller's dictionary.
			args = args ?? Data.Obj();
			args["id"] = id;
			args["user"] = user;
			// Failure comes straight from Call's error mapping; this callback runs only after a
			// successful op and the resync that follows it.
			_manager.Call("clan." + name, args, (IDictionary<string, object> r) =>
			{
				IDictionary<string, object> clan = Data.Get<IDictionary<string, object>>(r, "clan");
				// The sync just run has already refreshed the current clan object. Any other
				// object takes the answer's copy if there is one: after a leave, currentClan is
				// null, so this clan refreshes and raises OnChange.
				if (clan != null && this != _manager.currentClan)
				{
					Refresh(clan);
				}
				// success receives the op's whole answer, not only the clan.
				if (success != null) success(r);
			}, failure);
		}

		private IDictionary<string, object> map(string key)
		{
			return Data.Get<IDictionary<string, object>>(_data, key) ?? new Dictionary<string, object>();
		}
	}
}
