// Stand-in for the game's server (not rebuilt): an in-process store for one local player that keeps what the gs runtime sends it and answers from that, on plain dictionaries; no network is used.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace GameServer
{
	/// <summary>
	/// Keeps clans (created, joined, their members, pending players and bans), chat messages by
	/// topic, mail, gift requests, players' display data and client identifiers. Tracking is
	/// answered and not kept. It holds no challenges, pvp events or CRM events. Every answer is
	/// {"status": true, "r": {...}} or {"status": false, "error": message, "_error": {"code", "message"}},
	/// with the server's "time".
	/// </summary>
	public static class Server
	{
		private static Dictionary<string, Dictionary<string, object>> _clans = new Dictionary<string, Dictionary<string, object>>();
		private static Dictionary<string, List<object>> _chat = new Dictionary<string, List<object>>();
		private static List<Dictionary<string, object>> _mail = new List<Dictionary<string, object>>();
		private static Dictionary<string, Dictionary<string, object>> _gifts = new Dictionary<string, Dictionary<string, object>>();
		private static Dictionary<string, Dictionary<string, object>> _players = new Dictionary<string, Dictionary<string, object>>();
		private static long _nextId;

		public static Dictionary<string, object> Call(string player, string op, IDictionary<string, object> args)
		{
			args = args ?? new Dictionary<string, object>();
			string area = op.Split('.')[0];
			if (area == "clan")
			{
				return clanOp(player, op, args);
			}
			Dictionary<string, object> me = playerRecord(player);
			switch (op)
			{
				case "chat.post":
					List<object> topic = topicOf(args);
					Dictionary<string, object> message = (Dictionary<string, object>)copy(args["message"]);
					message["id"] = topic.Count;
					message["ts"] = now();
					topic.Add(message);
					return ok("message", copy(message));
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
				case "GetFriendsLevelDataOp":
					return ok("friends", ((IEnumerable)args["friends"]).Cast<object>().Where(id => _players.ContainsKey(id.ToString())).Select(id => (object)copy(_players[id.ToString()])).ToList());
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
					return ok("friends", copy(get(me, "friends") ?? new List<object>()));
				case "id.verify":
				case "id.create":
				case "id.validate":
				case "id.login":
				case "id.logout":
				case "id.reset":
				case "id.password":
					return ok("userId", player);
				case "client.set":
					((Dictionary<string, object>)me["identifiers"])[(string)args["name"]] = args["value"];
					return ok();
				case "client.get":
					return ok("identifiers", copy(me["identifiers"]));
				case "gift.request":
					string giftId = "gift" + (++_nextId);
					_gifts[giftId] = obj("id", giftId, "group", get(args, "group"), "type", get(args, "type"), "params", copy(get(args, "params")), "from", player, "state", "requested");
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
					return ok("events", new Dictionary<string, object>());
				case "crm.check":
				case "crm.seen":
				case "crm.complete":
				case "time":
				case "oob":
				case "analytics.event":
				case "analytics.mtx":
				case "event":
					return ok();
				default:
					// Challenges, pvp groups and rewards: the stand-in holds none.
					return error("NOT_FOUND", op + ": not found");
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
						"bans", idsWhere(c => ((IDictionary<string, object>)c["banned"]).ContainsKey(player)));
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
				if (banned.ContainsKey(player))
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
			else if (op == "clan.update")
			{
				if (!members.ContainsKey(user))
				{
					return error("NOT_FOUND", "player not found");
				}
				merge((Dictionary<string, object>)members[user], get(args, "data"));
			}
			else if (Convert.ToInt32(((IDictionary<string, object>)members[player])["rank"]) > 2)
			{
				// Only the leader, masters and admins run the clan.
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
							((IDictionary<string, object>)members[user])["rank"] = Convert.ToInt32(args["rank"]);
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
		/// parentheses. Other filters let every clan through.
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
				else
				{
					return true;
				}
			}
			return false;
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

		private static List<object> topicOf(IDictionary<string, object> args)
		{
			string topic = (string)get(args, "topic") ?? string.Empty;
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
				_players[player] = obj("id", player, "identifiers", obj());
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
