namespace Game.Tests
{
	// Inside the namespace, so Xunit's Assert wins over the game's own global Assert.
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using System.Linq.Expressions;
	using System.Reflection;
	using gs.data;
	using UnityEngine;
	using Xunit;

	/// <summary>
	/// Clans and chat, mail and the live events, through the game's services over the gs runtime
	/// and its server stand-in. The game's types are reached by name, so the tests build before
	/// the services do.
	/// </summary>
	public class SocialTests
	{
		private static bool _started;

		// Started once as the launch does, with clans switched on. The services runtime is this
		// class's own: another class may have left GS started over a runtime of its own.
		public SocialTests()
		{
			if (!_started)
			{
				_started = true;
				Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
				type("ServiceManager").GetField("_m3aClient", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
				service("M3AClient").InitService(null);
				dynamic config = call("GameConfig", "get_instance");
				config.Mode.ClansEnabled = true;
				service("M3AClient").CheckClanFlag();
			}
		}

		private static Type type(string name)
		{
			return typeof(FSM).Assembly.GetType(name, true);
		}

		private static dynamic call(string typeName, string method, params object[] args)
		{
			return type(typeName).GetMethods().First(m => m.Name == method && m.GetParameters().Length == args.Length).Invoke(null, args);
		}

		private static dynamic service(string name)
		{
			return call("ServiceManager", "get_" + name);
		}

		private static dynamic create(string typeName, params object[] args)
		{
			return Activator.CreateInstance(type(typeName), args);
		}

		private static dynamic listOf(Type item)
		{
			return Activator.CreateInstance(typeof(List<>).MakeGenericType(item));
		}

		// A callback of type Action<T> that keeps what it is given.
		private static dynamic keep(string typeName, List<object> into)
		{
			ParameterExpression p = Expression.Parameter(type(typeName));
			return Expression.Lambda(typeof(Action<>).MakeGenericType(p.Type),
				Expression.Call(Expression.Constant(into), typeof(List<object>).GetMethod("Add"), Expression.Convert(p, typeof(object))), p).Compile();
		}

		private static IEnumerable<dynamic> items(object list)
		{
			return ((IEnumerable)list).Cast<dynamic>();
		}

		private static string unique(string name)
		{
			return name + Guid.NewGuid().ToString("N").Substring(0, 8);
		}

		private static int leaves()
		{
			return call("PlayerState", "GetLeavesBalance");
		}

		[Fact]
		public void ClanIsCreatedFoundAndJoinedAndItsChatKeepsAPost()
		{
			dynamic clans = service("ClanService");
			string me = service("M3AClient").ClientId;
			string name = unique("Pack");
			dynamic model = create("ClanModel", new object[] { null });
			model.ClanName = name;
			List<object> results = new List<object>();
			clans.Create(model, keep("ClanUpdateResult", results));
			Assert.Null(((dynamic)results[0]).error);
			string clanId = clans.MyClan.UniqueID;
			Assert.Equal("Leader", clans.MyClanPlayer.Rank.ToString());

			// Another player joins from their own device; then the player leaves, finds the clan
			// and joins it again.
			string friend = unique("friend");
			GameServer.Server.Call(friend, "clan.join", Data.Obj("id", clanId));
			results.Clear();
			clans.Leave(keep("ClanPlayerResult", results));
			Assert.Null(((dynamic)results[0]).error);
			Assert.Null(clans.MyClan);

			results.Clear();
			clans.Search(name, null, false, keep("ClanSearchResult", results));
			dynamic found = Assert.Single(items((object)((dynamic)results[0]).clans));
			Assert.Equal(clanId, (string)found.UniqueID);
			results.Clear();
			clans.Join(found, keep("ClanPlayerResult", results));
			Assert.Null(((dynamic)results[0]).error);
			Assert.Equal(new[] { friend, me }.OrderBy(id => id), items((object)clans.MyClan.ClanPlayers.Keys).Select(id => (string)id).OrderBy(id => id));

			// A post leaves with the chat's next send and comes back into the history.
			service("ChatService").Send("hello " + name);
			service("M3AClient").ChatAccess.TrySend();
			Assert.Contains(items((object)service("ChatService").History), m => m.Body == "hello " + name && m.SenderId == me && m.Type.ToString() == "Text");
		}

		[Fact]
		public void GiftMailArrivesInTheInboxAndGivesItsItemOnce()
		{
			dynamic mail = service("Mail");
			string me = service("M3AClient").ClientId;
			string friend = unique("friend");
			dynamic to = Array.CreateInstance(type("SocialFriend"), 1);
			to[0] = create("SocialFriend", friend, "Friend", null, false);
			List<object> sent = new List<object>();
			mail.SendGift(to, call("RedeemableItem", "Create", "Leaves", 2), keep("ResponseCode", sent));
			Assert.Equal("Ok", sent[0].ToString());
			IList<object> friendInbox = Data.Get<IList<object>>(GameServer.Server.Call(friend, "RetrieveInboxMessagesOp", null), "r.messages");
			Assert.Equal(me, Data.Get<string>(Assert.Single(friendInbox), "fromId"));

			// The friend's device sends a gift back, as the game sends one.
			object category = Enum.Parse(type("MailCategory"), "Gift");
			dynamic op = create("LANVANIA.GameServices.SendMessageToFriendsOp", new[] { me }, category, string.Empty, Data.Obj("type", "Leaves", "num", 5));
			GameServer.Server.Call(friend, "SendMessageToFriendsOp", op.Params);
			mail.UpdateMail(null);
			dynamic gift = Assert.Single(items((object)mail.Mailbox), m => m.FromId == friend);
			int before = leaves();
			gift.Accept();
			gift.Accept();
			Assert.Equal(before + 5, leaves());
			mail.UpdateMail(null);
			Assert.DoesNotContain(items((object)mail.Mailbox), m => m.FromId == friend);
		}

		[Fact]
		public void CollectionEventRunsBetweenItsTimesAndGivesATiersRewardOnce()
		{
			dynamic events = service("SocialEventsManager");
			long now = Util.GetUTCSeconds();
			// As the game config gives them: one event running, one still to come.
			Type eventType = type("CollectionEvent");
			dynamic running = LitJson.JsonMapper.ToObject(string.Format(
				"{{'EventId': '{0}', '_startTime': {1}, '_endTime': {2}, 'Tiers': [{{'Goal': {{'Name': 'red', 'Amount': 3}}, '_rewards': [{{'Id': 'Leaves', 'Count': 7}}]}}]}}",
				unique("collect"), now - 60, now + 3600).Replace('\'', '"'), eventType);
			dynamic later = LitJson.JsonMapper.ToObject(string.Format("{{'EventId': 'later', '_startTime': {0}, '_endTime': {1}}}", now + 3600, now + 7200).Replace('\'', '"'), eventType);
			dynamic list = listOf(eventType);
			list.Add(later);
			list.Add(running);
			call("GameConfig", "get_instance").Events.Collection.Events = list;
			events.LoadData();
			Func<object> active = () => type("SocialEventsManager").GetMethod("GetActiveEvent").MakeGenericMethod(eventType).Invoke(events, null);
			Assert.False((bool)later.IsActive());
			Assert.Same((object)running, active());

			int before = leaves();
			events.Collect("red_rocket");
			events.Collect("blue");
			events.CompleteLevel(true, 1, false);
			Assert.Equal(1, (int)running.GetActiveGoal().Progress);
			for (int level = 2; level <= 4; level++)
			{
				events.Collect("red");
				events.Collect("red");
				events.CompleteLevel(true, level, false);
			}
			Assert.True((bool)running.IsComplete());
			Assert.Equal(before + 7, leaves());

			running.SetEndTime(now - 1);
			Assert.Null(active());
		}

		[Fact]
		public void CalendarGivesOneDaysRewardADay()
		{
			dynamic days = listOf(type("CalendarDayReward"));
			for (int day = 1; day <= 2; day++)
			{
				dynamic reward = create("CalendarDayReward");
				reward.Name = "calendar_day_" + day;
				reward.Rewards.Add(create("SerializedRedeemableItem", "Leaves", day));
				days.Add(reward);
			}
			call("GameConfig", "get_instance").Events.Calendar = days;
			int before = leaves();

			Assert.True((bool)call("CalendarDayReward", "CanCollect"));
			Assert.Same((object)days[0], (object)call("CalendarDayReward", "Collect"));
			Assert.False((bool)call("CalendarDayReward", "CanCollect"));
			Assert.Null((object)call("CalendarDayReward", "Collect"));
			Assert.Equal(before + 1, leaves());

			// The next day.
			call("PlayerState", "SetValue", "calendar_last_day", Util.GetUTCSeconds() / 86400 - 1);
			Assert.Same((object)days[1], (object)call("CalendarDayReward", "Collect"));
			Assert.Equal(before + 3, leaves());
		}
	}
}
