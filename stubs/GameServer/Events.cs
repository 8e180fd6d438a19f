// Stand-in for the game's server (not rebuilt), its live events: the team collection challenges it pushes to clan members under the out-of-band key "chm", their clan matches, the end-of-content (pvp) events and the CRM events by trigger, as Events.json beside this file holds them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	/// <summary>
	/// Challenges (table "challenges", by id) run for every clan: a clan's match keeps what each
	/// member collected (table "matches", by clan and challenge), ranked against the other clans'
	/// totals the data gives ("clanScores"). Pvp events (table "pvpEvents") are listed as they are;
	/// a player's group is the players the server knows, with their event scores ("pvpScores", the
	/// player's best as its ops bring it).
	/// </summary>
	public static partial class Server
	{
		// The version of the challenge list pushed to the client; the data does not change while it runs.
		private const long ChallengeListTs = 1;

		private static Dictionary<string, object> eventOp(string player, string op, IDictionary<string, object> args)
		{
			Dictionary<string, object> clan = _clans.Values.FirstOrDefault(c => players(c).ContainsKey(player));
			if (op == "oob")
			{
				// The challenge list (those not yet ended) goes to a clan member who asks for it or has not seen it.
				IDictionary<string, object> chm = get(args, "chm") as IDictionary<string, object>;
				bool stale = chm != null && (Equals(get(chm, "cmd"), "fcc") || Convert.ToInt64(get(chm, "a") ?? 0L) != ChallengeListTs);
				List<object> running = table("challenges").Values.Where(c => Convert.ToInt64(get((IDictionary<string, object>)c, "enddate")) >= now()).ToList();
				return clan != null && stale ? ok("chm", obj("ts", ChallengeListTs, "c", copy(running))) : ok();
			}
			if (op == "crm.check")
			{
				// A trigger's CRM events, each offered to a player once.
				List<object> seen = listed(playerRecord(player), "crmSeen");
				List<object> offered = listed(table("crm"), (string)get(args, "trigger") ?? string.Empty).Where(e => !seen.Contains(get((IDictionary<string, object>)e, "id"))).ToList();
				playerRecord(player)["crmSeen"] = seen.Concat(offered.Select(e => get((IDictionary<string, object>)e, "id"))).ToList();
				return ok("events", copy(offered));
			}
			if (op.StartsWith("pvp."))
			{
				return pvpOp(player, op, args);
			}
			string id = (string)get(args, "id") ?? string.Empty;
			// A match id names the clan and the challenge: "clanId:challengeId".
			string challengeId = id.Contains(':') ? id.Substring(id.IndexOf(':') + 1) : id;
			Dictionary<string, object> challenge = get(table("challenges"), challengeId) as Dictionary<string, object>;
			if (!op.StartsWith("challenge.") || challenge == null)
			{
				return error("NOT_FOUND", op + ": not found");
			}
			if (clan == null)
			{
				return error("NOT_IN_CLAN", "not in a clan");
			}
			string matchId = clan["id"] + ":" + challengeId;
			Dictionary<string, object> match = matchOf(matchId);
			Dictionary<string, object> scores = (Dictionary<string, object>)match["scores"];
			long mine = Convert.ToInt64(get(scores, player) ?? 0L);
			bool participated = mine >= Convert.ToInt64(get(challenge, "threshold") ?? 0L) && mine > 0;
			switch (op)
			{
				case "challenge.match":
					return ok("m", obj("id", matchId, "p", participated));
				case "challenge.update":
					scores[player] = mine + Convert.ToInt64(get(args, "amount") ?? 0L);
					return ok("p", Convert.ToInt64(scores[player]) >= Convert.ToInt64(get(challenge, "threshold") ?? 0L));
				case "challenge.leaderboard":
					return ok("l", ranked(clanTotals(challengeId)));
				case "challenge.subLeaderboard":
					return ok("l", ranked(scores.ToDictionary(p => p.Key, p => Convert.ToInt64(p.Value))));
				case "challenge.rewards":
					int clanRank = rankOf(clanTotals(challengeId), (string)clan["id"]);
					int playerRank = rankOf(scores.ToDictionary(p => p.Key, p => Convert.ToInt64(p.Value)), player);
					List<object> rewards = rewardsFor(challenge, "clanRewards", clanRank).Concat(rewardsFor(challenge, "playerRewards", playerRank)).ToList();
					return ok("m", matchId, "cr", clanRank, "cc", clanTotals(challengeId)[(string)clan["id"]], "pr", playerRank, "pc", mine, "r", rewards);
				case "challenge.collect":
					List<object> collected = listed(match, "collected");
					if (collected.Contains(player))
					{
						return error("ALREADY_COLLECTED", "rewards already collected");
					}
					collected.Add(player);
					match["collected"] = collected;
					return ok();
				default:
					return error("NOT_FOUND", op + ": not found");
			}
		}

		private static Dictionary<string, object> pvpOp(string player, string op, IDictionary<string, object> args)
		{
			Dictionary<string, object> events = table("pvpEvents");
			if (op == "pvp.events")
			{
				return ok("events", copy(events));
			}
			string eventId = (string)get(args, "eventId") ?? string.Empty;
			Dictionary<string, object> evt = get(events, eventId) as Dictionary<string, object>;
			if (evt == null)
			{
				return error("NOT_FOUND", "event not found");
			}
			Dictionary<string, object> scores = (get(table("pvpScores"), eventId) as Dictionary<string, object>) ?? new Dictionary<string, object>();
			// The player's score the op brings is kept, the best one.
			if (get(args, "score") != null && Convert.ToInt64(get(args, "score")) > Convert.ToInt64(get(scores, player) ?? 0L))
			{
				scores[player] = Convert.ToInt64(get(args, "score"));
				_state["pvpScores"] = table("pvpScores");
				((Dictionary<string, object>)_state["pvpScores"])[eventId] = scores;
			}
			// The group: the players the server knows who scored, and the player.
			Dictionary<string, object> users = new Dictionary<string, object>();
			foreach (string id in scores.Keys.Concat(new[] { player }).Distinct())
			{
				users[id] = obj("display", copy(playerRecord(id)), "currentVal", get(scores, id) ?? 0L);
			}
			switch (op)
			{
				case "pvp.group":
				case "pvp.score":
				case "pvp.calculate":
					return ok("group", obj("users", users), "finalRewards", copy(get(evt, "finalRewards")));
				case "pvp.claim":
				case "pvp.ack":
					List<object> claimed = listed(evt, "claimed");
					if (op == "pvp.claim" && claimed.Contains(player))
					{
						return error("ALREADY_CLAIMED", "reward already claimed");
					}
					if (!claimed.Contains(player))
					{
						claimed.Add(player);
					}
					evt["claimed"] = claimed;
					return ok("rewards", copy(get(evt, "finalRewards")));
				default:
					return error("NOT_FOUND", op + ": not found");
			}
		}

		private static Dictionary<string, object> matchOf(string matchId)
		{
			Dictionary<string, object> matches = table("matches");
			_state["matches"] = matches;
			if (!(get(matches, matchId) is Dictionary<string, object> match))
			{
				matches[matchId] = match = obj("scores", obj());
			}
			return match;
		}

		// Each clan's total for a challenge: the data's other clans, and what the clans' members collected.
		private static Dictionary<string, long> clanTotals(string challengeId)
		{
			Dictionary<string, long> totals = ((get(table("challenges")[challengeId] as IDictionary<string, object>, "clanScores") as IDictionary<string, object>)
				?? new Dictionary<string, object>()).ToDictionary(p => p.Key, p => Convert.ToInt64(p.Value));
			foreach (KeyValuePair<string, object> match in table("matches").Where(m => m.Key.EndsWith(":" + challengeId)))
			{
				string clanId = match.Key.Substring(0, match.Key.Length - challengeId.Length - 1);
				totals.TryGetValue(clanId, out long had);
				totals[clanId] = had + ((IDictionary<string, object>)((IDictionary<string, object>)match.Value)["scores"]).Values.Sum(v => Convert.ToInt64(v));
			}
			foreach (string clanId in _clans.Keys.Where(c => !totals.ContainsKey(c)))
			{
				totals[clanId] = 0;
			}
			return totals;
		}

		private static List<object> ranked(Dictionary<string, long> totals)
		{
			return totals.OrderByDescending(p => p.Value).Select((p, i) => (object)obj("id", p.Key, "rank", i + 1, "score", p.Value)).ToList();
		}

		private static int rankOf(Dictionary<string, long> totals, string id)
		{
			return totals.OrderByDescending(p => p.Value).Select(p => p.Key).ToList().IndexOf(id) + 1;
		}

		// The rewards of a rank: its own entries, or the default ones (rank 0).
		private static List<object> rewardsFor(Dictionary<string, object> challenge, string key, int rank)
		{
			List<object> all = listed(challenge, key);
			List<object> own = all.Where(r => Convert.ToInt32(get((IDictionary<string, object>)r, "rank") ?? -1) == rank).ToList();
			return copy(own.Count > 0 ? own : all.Where(r => Convert.ToInt32(get((IDictionary<string, object>)r, "rank") ?? -1) == 0).ToList()) as List<object>;
		}
	}
}
