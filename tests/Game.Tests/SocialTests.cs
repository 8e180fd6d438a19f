namespace Game.Tests
{
	// Inside the namespace, so Xunit's Assert wins over the game's own global Assert.
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using gs.data;
	using LANVANIA.GameServices;
	using UnityEngine;
	using Xunit;

	public class SocialTests
	{
		private static bool _started;

		// The game's services over the gs runtime and its server stand-in, started once as the
		// launch does, with clans switched on.
		public SocialTests()
		{
			if (!_started)
			{
				_started = true;
				Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
				ServiceManager.M3AClient.InitService(null);
				GameConfig.instance.Mode.ClansEnabled = true;
				((M3AClient)ServiceManager.M3AClient).CheckClanFlag();
			}
		}

		private static string unique(string name)
		{
			return name + Guid.NewGuid().ToString("N").Substring(0, 8);
		}

		[Fact]
		public void ClanIsCreatedFoundAndJoinedAndItsChatKeepsAPost()
		{
			string name = unique("Pack");
			string me = ServiceManager.M3AClient.ClientId;
			ClanModel model = new ClanModel(null);
			model.ClanName = name;
			ClanUpdateResult created = null;
			ServiceManager.ClanService.Create(model, r => created = r);
			Assert.Null(created.error);
			string clanId = ServiceManager.ClanService.MyClan.UniqueID;
			Assert.Equal(ClanRank.Leader, ServiceManager.ClanService.MyClanPlayer.Rank);

			// Another player joins from their own device; then the player leaves, finds the clan
			// and joins it again.
			string friend = unique("friend");
			GameServer.Server.Call(friend, "clan.join", Data.Obj("id", clanId));
			ClanPlayerResult left = null;
			ServiceManager.ClanService.Leave(r => left = r);
			Assert.Null(left.error);
			Assert.Null(ServiceManager.ClanService.MyClan);

			ClanSearchResult found = null;
			ServiceManager.ClanService.Search(name, null, false, r => found = r);
			ClanModel clan = Assert.Single(found.clans);
			Assert.Equal(clanId, clan.UniqueID);
			ClanPlayerResult joined = null;
			ServiceManager.ClanService.Join(clan, r => joined = r);
			Assert.Null(joined.error);
			Assert.Equal(new[] { friend, me }.OrderBy(id => id), ServiceManager.ClanService.MyClan.ClanPlayers.Keys.OrderBy(id => id));

			// A post leaves with the chat's next send and comes back into the history.
			ServiceManager.ChatService.Send("hello " + name);
			ServiceManager.M3AClient.ChatAccess.TrySend();
			Assert.Contains(ServiceManager.ChatService.History, m => m.Body == "hello " + name && m.SenderId == me && m.Type == ChatType.Text);
		}

		[Fact]
		public void GiftMailArrivesInTheInboxAndGivesItsItemOnce()
		{
			string me = ServiceManager.M3AClient.ClientId;
			string friend = unique("friend");
			ResponseCode sent = ResponseCode.Failed;
			ServiceManager.Mail.SendGift(new[] { new SocialFriend(friend, "Friend") }, RedeemableItem.Create("Leaves", 2), r => sent = r);
			Assert.Equal(ResponseCode.Ok, sent);
			IList<object> friendInbox = Data.Get<IList<object>>(GameServer.Server.Call(friend, "RetrieveInboxMessagesOp", null), "r.messages");
			Assert.Equal(me, Data.Get<string>(Assert.Single(friendInbox), "fromId"));

			// The friend's device sends a gift back.
			GameServer.Server.Call(friend, "SendMessageToFriendsOp", new SendMessageToFriendsOp(new[] { me }, MailCategory.Gift, string.Empty, Data.Obj("type", "Leaves", "num", 5)).Params);
			ServiceManager.Mail.UpdateMail(null);
			Mail mail = Assert.Single(ServiceManager.Mail.Mailbox, m => m.FromId == friend);
			int leaves = PlayerState.GetLeavesBalance();
			mail.Accept();
			mail.Accept();
			Assert.Equal(leaves + 5, PlayerState.GetLeavesBalance());
			ServiceManager.Mail.UpdateMail(null);
			Assert.DoesNotContain(ServiceManager.Mail.Mailbox, m => m.FromId == friend);
		}

		[Fact]
		public void CollectionEventRunsBetweenItsTimesAndGivesATiersRewardOnce()
		{
			long now = Util.GetUTCSeconds();
			string id = unique("collect");
			// As the game config gives them: one event running, one still to come.
			CollectionEvent running = LitJson.JsonMapper.ToObject<CollectionEvent>(string.Format(
				"{{'EventId': '{0}', '_startTime': {1}, '_endTime': {2}, 'Tiers': [{{'Goal': {{'Name': 'red', 'Amount': 3}}, '_rewards': [{{'Id': 'Leaves', 'Count': 7}}]}}]}}",
				id, now - 60, now + 3600).Replace('\'', '"'));
			CollectionEvent later = LitJson.JsonMapper.ToObject<CollectionEvent>(string.Format(
				"{{'EventId': 'later', '_startTime': {0}, '_endTime': {1}}}", now + 3600, now + 7200).Replace('\'', '"'));
			GameConfig.instance.Events.Collection.Events = new List<CollectionEvent> { later, running };
			ServiceManager.SocialEventsManager.LoadData();
			Assert.False(later.IsActive());
			Assert.Same(running, ServiceManager.SocialEventsManager.GetActiveEvent<CollectionEvent>());

			int leaves = PlayerState.GetLeavesBalance();
			ServiceManager.SocialEventsManager.Collect("red_rocket");
			ServiceManager.SocialEventsManager.Collect("blue");
			ServiceManager.SocialEventsManager.CompleteLevel(true, 1, false);
			Assert.Equal(1, running.GetActiveGoal().Progress);
			for (int level = 2; level <= 4; level++)
			{
				ServiceManager.SocialEventsManager.Collect("red");
				ServiceManager.SocialEventsManager.Collect("red");
				ServiceManager.SocialEventsManager.CompleteLevel(true, level, false);
			}
			Assert.True(running.IsComplete());
			Assert.Equal(leaves + 7, PlayerState.GetLeavesBalance());

			running.SetEndTime(now - 1);
			Assert.Null(ServiceManager.SocialEventsManager.GetActiveEvent<CollectionEvent>());
		}

		[Fact]
		public void CalendarGivesOneDaysRewardADay()
		{
			CalendarDayReward day1 = new CalendarDayReward { Name = "calendar_day_1", Rewards = { new SerializedRedeemableItem("Leaves", 1) } };
			CalendarDayReward day2 = new CalendarDayReward { Name = "calendar_day_2", Rewards = { new SerializedRedeemableItem("Leaves", 2) } };
			GameConfig.instance.Events.Calendar = new List<CalendarDayReward> { day1, day2 };
			int leaves = PlayerState.GetLeavesBalance();

			Assert.True(CalendarDayReward.CanCollect());
			Assert.Same(day1, CalendarDayReward.Collect());
			Assert.False(CalendarDayReward.CanCollect());
			Assert.Null(CalendarDayReward.Collect());
			Assert.Equal(leaves + 1, PlayerState.GetLeavesBalance());

			// The next day.
			PlayerState.SetValue(CalendarDayReward.LAST_DAY_KEY, Util.GetUTCSeconds() / 86400 - 1);
			Assert.Same(day2, CalendarDayReward.Collect());
			Assert.Equal(leaves + 3, PlayerState.GetLeavesBalance());
		}
	}
}
