// Stand-in for the game's server (not rebuilt): an in-process store that keeps what the gs runtime sends it and answers from that, on plain dictionaries; no network is used. What it holds is kept in GameServer.json in the game's data folder; a new one starts from the data files (*.json) in GameServer/ beside the program (this folder's files): other players, their clans, posts and gift requests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace GameServer
{
	/// <summary>
	/// Keeps clans (created, joined, their members, pending players and bans), chat messages by
	/// topic, mail, gift requests, players' display data and client identifiers. Tracking is
	/// answered and not kept. Its challenges, pvp and CRM events are in Events.cs. Every answer is
	/// {"status": true, "r": {...}} or {"status": false, "error": message, "_error": {"code", "message"}},
	/// with the server's "time". All it holds is in State, one entry a table by name, saved after each op that may change it.
	/// </summary>
	public static partial class Server
	{
		private static Dictionary<string, Dictionary<string, object>> _clans;
		private static Dictionary<string, List<object>> _chat;
		private static List<Dictionary<string, object>> _mail;
		private static Dictionary<string, Dictionary<string, object>> _gifts;
		private static Dictionary<string, Dictionary<string, object>> _players;
		private static long _nextId;
		private static Dictionary<string, object> _state;

		/// <summary>
		/// Raised with the topic and the message for each post; a new server (another data folder)
		/// starts with no listeners.
		/// </summary>
		public static event Action<string, Dictionary<string, object>> Posted;
		private static string _stateFile;

		// Ops that only read: nothing is saved after them.
		private static readonly HashSet<string> _reads = new HashSet<string> { "chat.list", "clan.user", "clan.search", "id.display", "id.friends",
			"client.get", "gift.items", "GetFriendsMapDataOp", "GetFriendsLevelDataOp", "pvp.events", "oob", "analytics.event", "analytics.mtx", "event" };

		/// <summary>
		/// Every table the server holds, by name, as read from its file (plain dictionaries, lists,
		/// strings, numbers): kept with the rest.
		/// </summary>
		public static Dictionary<string, object> State
		{
			get
			{
				string file = Path.Combine(UnityEngine.Application.persistentDataPath, "GameServer.json");
				if (_stateFile != file)
				{
					load(file);
				}
				return _state;
			}
		}

		public static Dictionary<string, object> Call(string player, string op, IDictionary<string, object> args)
		{
			Dictionary<string, object> state = State;
			args = args ?? new Dictionary<string, object>();
			Dictionary<string, object> answer = answerOp(player, op, args);
			if (!_reads.Contains(op) && !(op == "RetrieveInboxMessagesOp" && !true.Equals(get(args, "clear"))))
			{
				state["clans"] = _clans;
				state["chat"] = _chat;
				state["mail"] = _mail;
				state["gifts"] = _gifts;
				state["players"] = _players;
				state["nextId"] = _nextId;
				File.WriteAllText(_stateFile, JsonSerializer.Serialize(state));
			}
			return answer;
		}

		private static Dictionary<string, object> answerOp(string player, string op, IDictionary<string, object> args)
		{
			string area = op.Split('.')[0];
			if (area == "clan")
			{
				return clanOp(player, op, args);
			}
			Dictionary<string, object> me = playerRecord(player);
			switch (op)
			{
				case "chat.post":
					return ok("message", post((string)get(args, "topic"), (Dictionary<string, object>)copy(args["message"])));
				case "chat.list":
					int start = Math.Max(0, Convert.ToInt32(get(args, "start") ?? 0));
					int count = Convert.ToInt32(get(args, "count") ?? 0);
					List<object> all = topicOf(args);
					return ok("messages", copy(all.Skip(start).Take(count > 0 ? count : all.Count).ToList()));
				case "SendMessageToFriendsOp":
					foreach (object target in (IEnumerable)args["target"])
					{
						_mail.Add(obj("id", "mail" + (++_nextId), "fromId", player, "toId", target, "type", get(args, "type"), "subject", get(args, "subject"), "data", copy(get(args, "params"))));
					}
					return ok();
				case "RetrieveInboxMessagesOp":
					List<Dictionary<string, object>> inbox = _mail.Where(m => Equals(m["toId"], player)).ToList();
					if (true.Equals(get(args, "clear")))
					{
						_mail.RemoveAll(inbox.Contains);
					}
					return ok("messages", copy(inbox));
				case "DeleteMessagesOp":
					HashSet<object> ids = new HashSet<object>(((IEnumerable)args["ids"]).Cast<object>());
					_mail.RemoveAll(m => ids.Contains(m["id"]));
					return ok();
				case "GetFriendsMapDataOp":
					return ok("friends", ((IEnumerable)args["friends"]).Cast<object>().Where(id => _players.ContainsKey(id.ToString())).Select(id => (object)copy(_players[id.ToString()])).ToList());
				case "GetFriendsLevelDataOp":
					// Each friend's best score on the level, from the scores by level its record holds.
					return ok("friends", ((IEnumerable)args["friends"]).Cast<object>().Where(id => _players.ContainsKey(id.ToString()))
						.Select(id => (object)obj("id", id, "score", get((get(_players[id.ToString()], "scores") as IDictionary<string, object>) ?? obj(), get(args, "level").ToString()) ?? 0)).ToList());
				case "id.change":
					foreach (KeyValuePair<string, object> pair in args)
					{
						me[pair.Key] = copy(pair.Value);
					}
					return ok("display", copy(me));
				case "id.display":
					Dictionary<string, object> info = new Dictionary<string, object>();
					foreach (string id in ((IDictionary<string, object>)args["ids"]).Keys.Where(_players.ContainsKey))
					{
						info[id] = copy(_players[id]);
					}
					return ok("info", info);
				case "id.friends":
					// The players this one lists as friends and those who list this one.
					return ok("friends", _players.Values.Where(p => p != me && (listed(me, "friends").Contains(p["id"]) || listed(p, "friends").Contains(player))).Select(p => copy(p)).ToList());
				case "client.set":
					((Dictionary<string, object>)me["identifiers"])[(string)args["name"]] = args["value"];
					return ok();
				case "client.get":
					return ok("identifiers", copy(me["identifiers"]));
				case "gift.request":
					string giftId = "gift" + (++_nextId);
					_gifts[giftId] = obj("id", giftId, "group", get(args, "group"), "type", get(args, "type"), "params", copy(get(args, "params")), "from", player, "state", "requested");
					// The request is posted to the group's chat (tag 2: a gift request), as from the player.
					post((string)get(args, "group"), obj("tag", 2, "body", string.Empty, "source", player, "name", get(me, "name"), "request", giftId, "item", get(args, "type")));
					return ok("id", giftId);
				case "gift.fulfill":
				case "gift.accept":
					Dictionary<string, object> gift;
					if (!_gifts.TryGetValue((string)get(args, "request") ?? string.Empty, out gift))
					{
						return error("NOT_FOUND", "gift request not found");
					}
					gift["state"] = op == "gift.fulfill" ? "fulfilled" : "accepted";
					gift["by"] = player;
					return ok();
				case "gift.items":
					return ok("items", copy(_gifts.Values.Where(g => Equals(g["from"], player) && Equals(g["state"], "fulfilled")).ToList()));
				case "pvp.events":
				case "oob":
				case "crm.check":
					return eventOp(player, op, args);
				case "crm.seen":
				case "crm.complete":
				case "time":
				case "analytics.event":
				case "analytics.mtx":
				case "event":
					return ok();
				default:
					// Challenges, pvp groups and rewards (Events.cs).
					return eventOp(player, op, args);
			}
		}

		private static Dictionary<string, object> clanOp(string player, string op, IDictionary<string, object> args)
		{
			Dictionary<string, object> mine = _clans.Values.FirstOrDefault(c => players(c).ContainsKey(player));
			switch (op)
			{
				case "clan.user":
					return ok("clan", copy(mine),
						"invites", idsWhere(c => ((IDictionary<string, object>)c["invited"]).ContainsKey(player)),
						"requests", idsWhere(c => ((IDictionary<string, object>)c["pending"]).ContainsKey(player)),
						"bans", idsWhere(c => isBanned(c, player)));
				case "clan.create":
					if (mine != null)
					{
						return error("ALREADY_IN_CLAN", "already in a clan");
					}
					string id = "clan" + (++_nextId);
					Dictionary<string, object> created = obj("id", id, "createdBy", player, "createdAt", now(), "name", get(args, "name"),
						"joinPermission", 0, "region", 0, "visibility", 1, "players", obj(player, obj("rank", 0, "joinedAt", now())),
						"pending", obj(), "banned", obj(), "invited", obj(), "data", obj());
					merge(created, get(args, "data"));
					_clans[id] = created;
					return ok("clan", copy(created));
				case "clan.search":
					IEnumerable<Dictionary<string, object>> found = _clans.Values.Where(c => ((IEnumerable)args["filters"]).Cast<object>().All(f => matches(c, f.ToString())));
					found = found.OrderByDescending(c => players(c).Count).Skip(Convert.ToInt32(get(args, "offset") ?? 0)).Take(Convert.ToInt32(get(args, "limit") ?? 10));
					return ok("clans", copy(found.ToList()));
			}

			Dictionary<string, object> clan;
			if (!_clans.TryGetValue((string)get(args, "id") ?? string.Empty, out clan))
			{
				return error("NOT_FOUND", "clan not found");
			}
			string user = (string)get(args, "user") ?? player;
			IDictionary<string, object> members = players(clan);
			IDictionary<string, object> pending = (IDictionary<string, object>)clan["pending"];
			IDictionary<string, object> banned = (IDictionary<string, object>)clan["banned"];
			IDictionary<string, object> invited = (IDictionary<string, object>)clan["invited"];
			if (op == "clan.join")
			{
				if (mine != null)
				{
					return error("ALREADY_IN_CLAN", "already in a clan");
				}
				if (isBanned(clan, player))
				{
					return error("NOT_ALLOWED", "banned from this clan");
				}
				// Public clans and invited players join at once; the others wait to be accepted.
				bool open = Convert.ToInt32(clan["joinPermission"]) == 0 || invited.Remove(player);
				Dictionary<string, object> data = obj("rank", 3, "joinedAt", now());
				merge(data, get(args, "data"));
				(open ? members : pending)[player] = data;
			}
			else if (!members.ContainsKey(player))
			{
				return error("NOT_CONNECTED", "not in this clan");
			}
			else if (op == "clan.leave")
			{
				members.Remove(player);
				if (members.Count == 0)
				{
					_clans.Remove((string)clan["id"]);
				}
			}
			else if (op == "clan.update" && (user == player || rank(members, player) <= 2))
			{
				if (!members.ContainsKey(user))
				{
					return error("NOT_FOUND", "player not found");
				}
				merge((Dictionary<string, object>)members[user], get(args, "data"));
			}
			else if (rank(members, player) > 2)
			{
				// Only the leader, masters and admins run the clan and edit others' data.
				return error("NOT_AUTHORIZED", "not authorized");
			}
			else
			{
				switch (op)
				{
					case "clan.accept":
						if (!pending.ContainsKey(user))
						{
							return error("NOT_REQUESTED", "player not found");
						}
						members[user] = pending[user];
						pending.Remove(user);
						break;
					case "clan.decline":
						if (!pending.Remove(user))
						{
							return error("NOT_REQUESTED", "player not found");
						}
						break;
					case "clan.invite":
						invited[user] = copy(get(args, "data")) ?? obj();
						break;
					case "clan.uninvite":
						invited.Remove(user);
						break;
					case "clan.promote":
					case "clan.demote":
					case "clan.kick":
						if (!members.ContainsKey(user))
						{
							return error("NOT_FOUND", "player not found");
						}
						if (op == "clan.kick")
						{
							members.Remove(user);
						}
						else
						{
							// No one is raised above the rank of who raises them.
							((IDictionary<string, object>)members[user])["rank"] = Math.Max(Convert.ToInt32(args["rank"]), rank(members, player));
						}
						break;
					case "clan.ban":
						members.Remove(user);
						pending.Remove(user);
						banned[user] = obj("until", now() + Convert.ToInt64(get(args, "duration") ?? 0L));
						break;
					case "clan.unban":
						banned.Remove(user);
						break;
					case "clan.updateData":
						merge((Dictionary<string, object>)clan["data"], get(args, "data"));
						break;
					case "clan.change":
						merge(clan, get(args, "data"));
						break;
					default:
						return error("UNKNOWN", op + ": not found");
				}
			}
			clan["updatedBy"] = player;
			clan["updatedAt"] = now();
			return ok("clan", copy(clan));
		}

		/// <summary>
		/// Understands the clan filters the game writes: "lower(d.name) LIKE '%x%'", "d.field = n",
		/// "meta().id like '%x'", "meta().id like id('clan:x')", and such clauses joined by "or" in
		/// parentheses. Other filters match no clan.
		/// </summary>
		private static bool matches(Dictionary<string, object> clan, string filter)
		{
			foreach (string clause in filter.Trim('(', ')').Split(new[] { " or " }, StringSplitOptions.None))
			{
				Match m;
				string id = (string)clan["id"];
				if ((m = Regex.Match(clause, @"^lower\(d\.(\w+)\) LIKE '%(.*)%'$")).Success)
				{
					if ((get(clan, m.Groups[1].Value) ?? string.Empty).ToString().ToLower().Contains(unescape(m.Groups[2].Value))) return true;
				}
				else if ((m = Regex.Match(clause, @"^d\.(\w+) = (-?\d+)$")).Success)
				{
					if (Convert.ToInt64(get(clan, m.Groups[1].Value) ?? 0) == long.Parse(m.Groups[2].Value)) return true;
				}
				else if ((m = Regex.Match(clause, @"^meta\(\)\.id like id\('clan:(.*)'\)$")).Success)
				{
					if (id == unescape(m.Groups[1].Value)) return true;
				}
				else if ((m = Regex.Match(clause, @"^meta\(\)\.id like '%(.*)'$")).Success)
				{
					if (id.EndsWith(unescape(m.Groups[1].Value))) return true;
				}
			}
			return false;
		}

		private static bool isBanned(Dictionary<string, object> clan, string player)
		{
			IDictionary<string, object> ban = get((IDictionary<string, object>)clan["banned"], player) as IDictionary<string, object>;
			return ban != null && Convert.ToInt64(get(ban, "until") ?? 0L) > now();
		}

		private static int rank(IDictionary<string, object> members, string player)
		{
			return Convert.ToInt32(get((IDictionary<string, object>)members[player], "rank") ?? 3);
		}

		private static List<object> listed(IDictionary<string, object> record, string key)
		{
			return ((get(record, key) as IEnumerable) ?? new List<object>()).Cast<object>().ToList();
		}

		/// <summary>
		/// Reads the server's file in the data folder, or, the first time, the data files beside
		/// the program; a table one file lacks comes from the data files.
		/// </summary>
		private static void load(string file)
		{
			_stateFile = file;
			_state = new Dictionary<string, object>();
			Posted = null;
			string folder = Path.Combine(AppContext.BaseDirectory, "GameServer");
			foreach (string data in Directory.Exists(folder) ? Directory.GetFiles(folder, "*.json").OrderBy(f => f) : Enumerable.Empty<string>())
			{
				// The data files' tables of the same name join, entry by entry.
				foreach (KeyValuePair<string, object> pair in (Dictionary<string, object>)read(data))
				{
					if (get(_state, pair.Key) is Dictionary<string, object> had && pair.Value is Dictionary<string, object>)
					{
						merge(had, pair.Value);
					}
					else
					{
						_state[pair.Key] = pair.Value;
					}
				}
			}
			if (File.Exists(file))
			{
				merge(_state, read(file));
			}
			_clans = table("clans").ToDictionary(p => p.Key, p => (Dictionary<string, object>)p.Value);
			_chat = table("chat").ToDictionary(p => p.Key, p => (List<object>)p.Value);
			_mail = ((get(_state, "mail") as List<object>) ?? new List<object>()).Cast<Dictionary<string, object>>().ToList();
			_gifts = table("gifts").ToDictionary(p => p.Key, p => (Dictionary<string, object>)p.Value);
			_players = table("players").ToDictionary(p => p.Key, p => (Dictionary<string, object>)p.Value);
			_nextId = Convert.ToInt64(get(_state, "nextId") ?? 0L);
		}

		private static Dictionary<string, object> table(string name)
		{
			return (get(_state, name) as Dictionary<string, object>) ?? new Dictionary<string, object>();
		}

		private static object read(string file)
		{
			using (JsonDocument document = JsonDocument.Parse(File.ReadAllText(file)))
			{
				return plain(document.RootElement);
			}
		}

		private static object plain(JsonElement element)
		{
			switch (element.ValueKind)
			{
				case JsonValueKind.Object:
					return element.EnumerateObject().ToDictionary(p => p.Name, p => plain(p.Value));
				case JsonValueKind.Array:
					return element.EnumerateArray().Select(plain).ToList();
				case JsonValueKind.String:
					return element.GetString();
				case JsonValueKind.Number:
					return element.TryGetInt64(out long whole) ? (object)whole : element.GetDouble();
				case JsonValueKind.True:
					return true;
				case JsonValueKind.False:
					return false;
				default:
					return null;
			}
		}

		private static string unescape(string literal)
		{
			return literal.Replace("\\'", "'").Replace("\\\\", "\\");
		}

		private static IDictionary<string, object> players(Dictionary<string, object> clan)
		{
			return (IDictionary<string, object>)clan["players"];
		}

		private static Dictionary<string, object> idsWhere(Func<Dictionary<string, object>, bool> test)
		{
			return _clans.Values.Where(test).ToDictionary(c => (string)c["id"], c => (object)obj());
		}

		/// <summary>
		/// Adds a message to a topic and hands a copy to those listening to it (the chat clients in
		/// this process, as the server pushes posts); returns another copy.
		/// </summary>
		private static Dictionary<string, object> post(string topic, Dictionary<string, object> message)
		{
			List<object> messages = topicOf(topic);
			message["id"] = messages.Count;
			message["ts"] = now();
			messages.Add(message);
			if (Posted != null)
			{
				Posted(topic ?? string.Empty, (Dictionary<string, object>)copy(message));
			}
			return (Dictionary<string, object>)copy(message);
		}

		private static List<object> topicOf(IDictionary<string, object> args)
		{
			return topicOf((string)get(args, "topic"));
		}

		private static List<object> topicOf(string topic)
		{
			topic = topic ?? string.Empty;
			if (!_chat.ContainsKey(topic))
			{
				_chat[topic] = new List<object>();
			}
			return _chat[topic];
		}

		private static Dictionary<string, object> playerRecord(string player)
		{
			if (!_players.ContainsKey(player))
			{
				// A new player starts as the data's "newPlayer" says: the friends it lists, and the
				// mail in its inbox.
				_players[player] = obj("id", player, "identifiers", obj());
				merge(_players[player], get(_state, "newPlayer"));
				foreach (object mail in listed(_players[player], "inbox"))
				{
					Dictionary<string, object> delivered = (Dictionary<string, object>)copy(mail);
					delivered["id"] = "mail" + (++_nextId);
					delivered["toId"] = player;
					_mail.Add(delivered);
				}
				_players[player].Remove("inbox");
			}
			return _players[player];
		}

		private static void merge(Dictionary<string, object> into, object from)
		{
			IDictionary<string, object> values = from as IDictionary<string, object>;
			if (values != null)
			{
				foreach (KeyValuePair<string, object> pair in values)
				{
					into[pair.Key] = copy(pair.Value);
				}
			}
		}

		private static object get(IDictionary<string, object> obj, string key)
		{
			object value;
			return obj.TryGetValue(key, out value) ? value : null;
		}

		private static Dictionary<string, object> obj(params object[] keyValues)
		{
			Dictionary<string, object> result = new Dictionary<string, object>();
			for (int i = 0; i + 1 < keyValues.Length; i += 2)
			{
				result[(string)keyValues[i]] = keyValues[i + 1];
			}
			return result;
		}

		private static Dictionary<string, object> ok(params object[] keyValues)
		{
			Dictionary<string, object> r = obj(keyValues);
			r["status"] = "ok";
			return obj("status", true, "r", r, "time", now());
		}

		private static Dictionary<string, object> error(string code, string message)
		{
			return obj("status", false, "error", message, "_error", obj("code", code, "message", message), "time", now());
		}

		private static long now()
		{
			return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
		}

		/// <summary>
		/// A deep copy, so what the caller keeps is not the stored data.
		/// </summary>
		private static object copy(object value)
		{
			IDictionary<string, object> dict = value as IDictionary<string, object>;
			if (dict != null)
			{
				return dict.ToDictionary(p => p.Key, p => (object)copy(p.Value));
			}
			IList list = value as IList;
			if (list != null)
			{
				return list.Cast<object>().Select(item => (object)copy(item)).ToList();
			}
			return value;
		}
	}
}
