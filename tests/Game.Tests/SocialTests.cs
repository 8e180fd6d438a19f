namespace Game.Tests
{
	// Inside the namespace, so Xunit's Assert wins over the game's own global Assert.
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using gs.data;
	using LANVANIA.GameServices;
	using LitJson;
	using UnityEngine;
	using Xunit;

	/// <summary>
	/// Clans and chat, mail and the live events, through the game's services over the gs runtime
	/// and its server stand-in.
	/// </summary>
	public class SocialTests
	{
		// Started as the launch does, with clans switched on.
		public SocialTests()
		{
			Launch.WithServices();
			GameConfig.instance.Mode.ClansEnabled = true;
			((M3AClient)ServiceManager.M3AClient).CheckClanFlag();
		}

		private static string unique(string name)
		{
			return name + Guid.NewGuid().ToString("N").Substring(0, 8);
		}

		[Fact]
		public void ClanIsCreatedFoundAndJoinedAndItsChatKeepsAPost()
		{
			IClanService clans = ServiceManager.ClanService;
			string me = ServiceManager.M3AClient.ClientId;
			string name = unique("Pack");
			ClanUpdateResult created = null;
			clans.Create(new ClanModel(null) { ClanName = name }, result => created = result);
			Launch.Answered(() => created != null);
			Assert.Null(created.error);
			string clanId = clans.MyClan.UniqueID;
			Assert.Equal(ClanRank.Leader, clans.MyClanPlayer.Rank);

			// Another player joins from their own device; then the player leaves, finds the clan
			// and joins it again.
			string friend = unique("friend");
			GameServer.Server.Call(friend, "clan.join", Data.Obj("id", clanId));
			ClanPlayerResult left = null;
			clans.Leave(result => left = result);
			Launch.Answered(() => left != null);
			Assert.Null(left.error);
			Assert.Null(clans.MyClan);

			ClanSearchResult search = null;
			clans.Search(name, null, false, result => search = result);
			Launch.Answered(() => search != null);
			ClanModel found = Assert.Single(search.clans);
			Assert.Equal(clanId, found.UniqueID);
			ClanPlayerResult joined = null;
			clans.Join(found, result => joined = result);
			Launch.Answered(() => joined != null);
			Assert.Null(joined.error);
			Assert.Equal(new[] { friend, me }.OrderBy(id => id), clans.MyClan.ClanPlayers.Keys.OrderBy(id => id));

			// A post leaves with the chat's next send, in the next frame, and comes back into the
			// history with the server's answer.
			ServiceManager.ChatService.Send("hello " + name);
			Launch.Answered(() => ServiceManager.ChatService.History.Any(m => m.Body == "hello " + name && m.SenderId == me && m.Type == ChatType.Text));
		}

		[Fact]
		public void GiftMailArrivesInTheInboxAndGivesItsItemOnce()
		{
			IMailService mail = ServiceManager.Mail;
			string me = ServiceManager.M3AClient.ClientId;
			string friend = unique("friend");
			ResponseCode? sent = null;
			mail.SendGift(new[] { new SocialFriend(friend, "Friend") }, RedeemableItem.Create("Leaves", 2), code => sent = code);
			Launch.Answered(() => sent != null);
			Assert.Equal(ResponseCode.Ok, sent);
			IList<object> friendInbox = Data.Get<IList<object>>(GameServer.Server.Call(friend, "RetrieveInboxMessagesOp", null), "r.messages");
			// Beside the mail a new player finds from the server's data.
			Assert.Single(friendInbox, m => Data.Get<string>(m, "fromId") == me);

			// The friend's device sends a gift back, as the game sends one.
			SendMessageToFriendsOp op = new SendMessageToFriendsOp(new[] { me }, MailCategory.Gift, string.Empty, Data.Obj("type", "Leaves", "num", 5));
			GameServer.Server.Call(friend, "SendMessageToFriendsOp", op.Params);
			bool updated = false;
			mail.UpdateMail(code => updated = true);
			Launch.Answered(() => updated);
			Mail gift = Assert.Single(mail.Mailbox, m => m.FromId == friend);
			int before = PlayerState.GetLeavesBalance();
			gift.Accept();
			gift.Accept();
			Assert.Equal(before + 5, PlayerState.GetLeavesBalance());
			updated = false;
			mail.UpdateMail(code => updated = true);
			Launch.Answered(() => updated);
			Assert.DoesNotContain(mail.Mailbox, m => m.FromId == friend);
		}

		[Fact]
		public void ALifeTheHappyHourWontGiveStaysInTheMail()
		{
			// Past the happy hour's level, a life short.
			PlayerState.MaxLevelCompleted = 16;
			ServiceManager.SocialEventsManager.Init();
			DeviceState.SetLives(GameConfig.instance.DEFAULT_LIVES_COUNT - 1);
			IMailService mail = ServiceManager.Mail;
			bool updated = false;
			mail.UpdateMail(code => updated = true);
			Launch.Answered(() => updated);
			// The life a new player finds in the mail.
			Mail life = Assert.Single(mail.Mailbox, m => m.Gift is LivesItem);
			life.Accept();
			Assert.Equal(GameConfig.instance.DEFAULT_LIVES_COUNT - 1, DeviceState.GetLives());
			updated = false;
			mail.UpdateMail(code => updated = true);
			Launch.Answered(() => updated);
			Assert.Contains(mail.Mailbox, m => m.MailId == life.MailId);
		}

		[Fact]
		public void CollectionEventRunsBetweenItsTimesAndGivesATiersRewardOnce()
		{
			SocialEventsManager events = ServiceManager.SocialEventsManager;
			long now = Util.GetUTCSeconds();
			// As the game config gives them: one event running, one still to come.
			CollectionEvent running = JsonMapper.ToObject<CollectionEvent>(string.Format(
				"{{'EventId': '{0}', '_startTime': {1}, '_endTime': {2}, 'Tiers': [{{'Goal': {{'Name': 'red', 'Amount': 3}}, '_rewards': [{{'Id': 'Leaves', 'Count': 7}}]}}]}}",
				unique("collect"), now - 60, now + 3600).Replace('\'', '"'));
			CollectionEvent later = JsonMapper.ToObject<CollectionEvent>(string.Format("{{'EventId': 'later', '_startTime': {0}, '_endTime': {1}}}", now + 3600, now + 7200).Replace('\'', '"'));
			GameConfig.instance.Events.Collection.Events = new List<CollectionEvent> { later, running };
			events.LoadData();
			Assert.False(later.IsActive());
			Assert.Same(running, events.GetActiveEvent<CollectionEvent>());

			int before = PlayerState.GetLeavesBalance();
			events.Collect("red_rocket");
			events.Collect("blue");
			events.CompleteLevel(true, 1, false);
			Assert.Equal(1, running.GetActiveGoal().Progress);
			for (int level = 2; level <= 4; level++)
			{
				events.Collect("red");
				events.Collect("red");
				events.CompleteLevel(true, level, false);
			}
			Assert.True(running.IsComplete());
			Assert.Equal(before + 7, PlayerState.GetLeavesBalance());

			running.SetEndTime(now - 1);
			Assert.Null(events.GetActiveEvent<CollectionEvent>());
		}

		[Fact]
		public void CalendarGivesOneDaysRewardADay()
		{
			CalendarDayReward first = new CalendarDayReward { Name = "calendar_day_1", Rewards = { new SerializedRedeemableItem("Leaves", 1) } };
			CalendarDayReward second = new CalendarDayReward { Name = "calendar_day_2", Rewards = { new SerializedRedeemableItem("Leaves", 2) } };
			GameConfig.instance.Events.Calendar = new List<CalendarDayReward> { first, second };
			int before = PlayerState.GetLeavesBalance();

			Assert.True(CalendarDayReward.CanCollect());
			Assert.Same(first, CalendarDayReward.Collect());
			Assert.False(CalendarDayReward.CanCollect());
			Assert.Null(CalendarDayReward.Collect());
			Assert.Equal(before + 1, PlayerState.GetLeavesBalance());

			// The next day.
			PlayerState.SetValue(CalendarDayReward.LAST_DAY_KEY, Util.GetUTCSeconds() / 86400 - 1);
			Assert.Same(second, CalendarDayReward.Collect());
			Assert.Equal(before + 3, PlayerState.GetLeavesBalance());
		}
	}
}
