namespace Game.Tests
{
	// Inside the namespace, so Xunit's Assert wins over the game's own global Assert.
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using gs.data;
	using LANVANIA.GameServices;
	using Xunit;

	/// <summary>
	/// The social panel, clans and their chat and gifts, mail, friends, sign-in and the player's name, as a player
	/// reaches them through the host's Session (over the tester's saved game host/Saves/ClansOpen.json: level 15 won,
	/// level 2 the one to play), and the clan gifts through the game's services over the server stand-in.
	/// </summary>
	public class ClanSocialTests
	{
		[Fact]
		public void AClanIsFoundJoinedChattedInLeftAndCreatedAndKeptOnRestart()
		{
			string data = clansOpen();
			dynamic session = started(data);
			StartTests.run(session, "tap ClanButton", "tap ClanListElement(Clone)", "tap RequestJoinButton");
			Assert.Contains("PackName: <color=#144C99FF>Lion Pride</color>", (string)session.Show());
			// The chat tutorial's steps: Ask, the lives, OK.
			StartTests.run(session, "tap ChatButton", "tap AskButton", "tap AskLivesButton", "tap TutorialOkButton", "type MessageInput Hello pride", "tap SendButton");
			string screen = session.Show();
			Assert.Contains("ChatReceived(Clone)/Message: Welcome to the pride!", screen);
			Assert.Contains("ChatSent(Clone)/Message: Hello pride", screen);

			StartTests.run(session, "tap ClanInfoButton", "tap LeaveClanButton", "tap AcceptButton", "tap ClanButton", "tap NextTabButton", "tap NextTabButton",
				"type ClanNameInput Night Owls", "tap CreateClanButton", "tap ChatButton", "type MessageInput Owls here", "tap SendButton", "quit");

			dynamic again = started(data);
			StartTests.run(again, "tap ClanButton");
			screen = again.Show();
			Assert.Contains("ChatPanel/ClanName: Night Owls", screen);
			Assert.Contains("ChatSent(Clone)/Message: Owls here", screen);
			Assert.DoesNotContain("Hello pride", screen);
			StartTests.run(again, "quit");
		}

		[Fact]
		public void TheClansPackAndRankTabsListItsMembersAndTheClansWhileATeamChallengeRuns()
		{
			dynamic session = started(clansOpen());
			StartTests.run(session, "tap ClanButton", "tap ClanListElement(Clone)", "tap RequestJoinButton", "tap CloseButton", "tap ChatButton",
				"tap AskButton", "tap AskLivesButton", "tap TutorialOkButton", "tap PackTabButton");
			Assert.Contains("PackPanel/EventBoard/Board/ClanLeaderboardElement(Clone)/Name: Ines", (string)session.Show());
			StartTests.run(session, "tap RankTabButton");
			string screen = session.Show();
			Assert.Contains("RankPanel/EventBoard/Board/ClanLeaderboardElement(Clone)/Name: Lion Pride", screen);
			Assert.Contains("RankPanel/EventBoard/Board/ClanLeaderboardElement(Clone)/Name: Zebra Herd", screen);
			StartTests.run(session, "quit");
		}

		[Fact]
		public void AClosedClansCardPlaysItsTutorialOnce()
		{
			dynamic session = started(clansOpen());
			StartTests.run(session, "tap ClanButton", "tap NextTabButton", "type SearchInput Zebra", "tap SearchButton", "tap ClanListElement(Clone)");
			Assert.Contains("[PackTutorialPrivate]", (string)session.Show());
			StartTests.run(session, "tap ContinueButton", "tap CloseClanInfoButton", "tap ClanListElement(Clone)");
			string screen = session.Show();
			Assert.Contains("ClanPack/ClanName: Zebra Herd", screen);
			Assert.DoesNotContain("[PackTutorialPrivate]", screen);
			StartTests.run(session, "quit");
		}

		[Fact]
		public void MailIsListedInTheMessagesTabAndAcceptedOnce()
		{
			string data = clansOpen();
			// A life short, so the mail's life can be given.
			File.WriteAllText(Path.Combine(data, "PlayerPrefs.json"), "{\"lives\":[\"s\",\"4\"]}");
			dynamic session = started(data);
			StartTests.run(session, "tap MessagesButton");
			Assert.Contains("InboxMail(Clone)/Label: Maya: 1 ", (string)session.Show());
			StartTests.run(session, "tap AcceptButton");
			Assert.Contains("Lives/HeartGroup/Count: 5", (string)session.Show());
			StartTests.run(session, "quit");

			dynamic again = started(data);
			StartTests.run(again, "tap MessagesButton");
			Assert.DoesNotContain("InboxMail", (string)again.Show());
			StartTests.run(again, "quit");
		}

		[Fact]
		public void TheEventsTabListsTheLiveEventsRunning()
		{
			dynamic session = started(clansOpen());
			StartTests.run(session, "tap EventsButton");
			string screen = session.Show();
			Assert.Contains("Title: Social panel events", screen);
			Assert.Contains("EventsPanel/SocialEventItem(Clone)/Title: Event progression", screen);
			Assert.Contains("EventsPanel/SocialEventItem(Clone)/Title: Event collection", screen);
			StartTests.run(session, "quit");
		}

		[Fact]
		public void TheEventsTabOpenedAgainLeavesNoTimerToTheRowsItDestroyed()
		{
			Launch.WithServices();
			PlayerState.MaxLevelCompleted = 15;
			ServiceManager.SocialEventsManager.Init();
			UnityEngine.GameObject tab = new UnityEngine.GameObject("EventsPanel");
			tab.SetActive(false);
			SocialEventPanelController events = tab.AddComponent<SocialEventPanelController>();
			events.ScrollView = tab.AddComponent<UnityEngine.RectTransform>();
			events.DefaultEventPrefab = UnityEngine.Resources.Load<UnityEngine.GameObject>("Prefabs/SocialEventItem");
			List<Action<object>> ticks = ((Dictionary<WorldEventType, List<Action<object>>>)typeof(WorldEventManager)
				.GetField("_handlers", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null))[WorldEventType.TICK];
			int before = ticks.Count;
			// Each opening destroys the rows of the one before and makes its own.
			for (int i = 0; i < 3; i++)
			{
				tab.SetActive(true);
				UnityEngine.EngineHost.RunFrames(1);
				tab.SetActive(false);
			}
			int rows = tab.transform.childCount;
			Assert.True(rows > 0);
			Assert.Equal(before + rows, ticks.Count);
		}

		[Fact]
		public void FriendsShowOnTheMapTabAndOnTheLevelsLeaderboard()
		{
			dynamic session = started(clansOpen());
			StartTests.run(session, "tap MapButton");
			Assert.Contains("Friends/SocialMapFriend(Clone)/Name: Tom", (string)session.Show());
			StartTests.run(session, "tap PlayButton", "frames 200");
			string screen = session.Show();
			// Best first: the friends' scores on level 2 from the server, then the player's own.
			int ines = screen.IndexOf("Name: Ines"), you = screen.IndexOf("Name: You");
			Assert.True(ines >= 0 && you > ines, screen);
			Assert.Contains("Score: 40000", screen);
			StartTests.run(session, "quit");
		}

		[Fact]
		public void SignInIsRefusedAndTheFailureShown()
		{
			dynamic session = StartTests.start(Directory.CreateTempSubdirectory().FullName);
			StartTests.run(session, "tap PlayButton", "frames 300", "tap CloseButton", "frames 200", "tap LoginButton", "frames 60");
			string screen = session.Show();
			Assert.Contains("[WarningPopup]", screen);
			Assert.Contains("Message: Connection error.", screen);
			StartTests.run(session, "quit");
		}

		[Fact]
		public void TheNameAskedAfterAGameIsKeptAndSentToTheServer()
		{
			string data = clansOpen();
			dynamic session = started(data);
			StartTests.run(session, "tap PlayButton", "frames 200", "tap PlayButton", "frames 200");
			// Any matches until the level is won.
			string screen = session.Show();
			for (int i = 0; i < 40 && screen.Contains("AWAITING_MOVE"); i++)
			{
				int[] swap = StartTests.findSwap(screen);
				StartTests.run(session, string.Format("swap {0} {1} {2} {3}", swap[0], swap[1], swap[2], swap[3]));
				screen = session.Show();
			}
			// The friends' totem for the level won comes first, and the collection event's tier, its reward and the next
			// tier's intros after the post-game menu; each goes on with its Continue, Close or a tap.
			StartTests.run(session, "frames 300", "tap CloseButton", "frames 300", "tap NextButton", "frames 300");
			for (int i = 0; i < 8 && !((string)session.Show()).Contains("[NameEnterMenu]"); i++)
			{
				string shown = session.Show();
				StartTests.run(session, shown.Contains("(TapButton)") ? "tap TapButton" : shown.Contains("(ContinueButton)") ? "tap ContinueButton" : "tap CloseButton", "frames 300");
			}
			Assert.Contains("[NameEnterMenu]", (string)session.Show());
			StartTests.run(session, "type NameInput Alex", "tap NameOkButton", "quit");

			// On a new start the name is the player's, and the server shows it with the player's posts and gifts.
			dynamic again = started(data);
			StartTests.run(again, "tap ClanButton", "tap ClanListElement(Clone)", "tap RequestJoinButton", "tap ChatButton",
				"tap AskButton", "tap AskLivesButton", "tap TutorialOkButton", "type MessageInput Hi", "tap SendButton", "tap DonateButton");
			screen = again.Show();
			Assert.Contains("ChatSent(Clone)/Name: Alex", screen);
			Assert.Contains("ChatGiftRequest(Clone)/Message: Alex got the item.", screen);
			StartTests.run(again, "quit");
		}

		[Fact]
		public void LivesAreAskedForDonatedAndReceivedThroughTheClansChat()
		{
			Launch.WithServices();
			IClanService clans = ServiceManager.ClanService;
			ClanSearchResult found = null;
			clans.Search("lion", null, false, result => found = result);
			Launch.Answered(() => found != null);
			ClanPlayerResult joined = null;
			clans.Join(Assert.Single(found.clans), result => joined = result);
			Launch.Answered(() => joined != null);
			Assert.Null(joined.error);
			Assert.NotNull(clans.MyClan);
			List<ChatMessageModel> history = ServiceManager.ChatService.History;
			Launch.Answered(() => history.Any(m => m.Type == ChatType.RequestGift && m.SenderId == "p_ines"));

			// The player asks: the server posts the request to the clan's chat.
			string asked = null;
			ServiceManager.ClanGiftingService.RequestGift("lives:1", id => asked = id);
			Launch.Answered(() => asked != null);
			Launch.Answered(() => history.Any(m => m.Type == ChatType.RequestGift && m.Id == asked && m.SenderId == ServiceManager.M3AClient.ClientId));
			Assert.False(ServiceManager.ClanGiftingService.CanRequestGift);

			// The player donates to a clanmate's request, once.
			bool? donated = null;
			ServiceManager.ClanGiftingService.FulfillRequest("gift_ines1", "lives:1", ok => donated = ok);
			Launch.Answered(() => donated != null);
			Assert.True(donated);
			Assert.Equal(ServiceManager.ClanGiftingService.RemainingGifts(GameConfig.instance.ClanGifts[0].Id), GameConfig.instance.ClanMaxGiftsDefault - 1);

			// A clanmate donates to the player's request from their device: its post reaches the chat.
			GameServer.Server.Call("p_ines", "gift.fulfill", Data.Obj("group", clans.MyClan.UniqueID, "request", asked));
			GameServer.Server.Call("p_ines", "chat.post", Data.Obj("topic", clans.MyClan.UniqueID, "message", Data.Obj("tag", 3, "source", "p_ines", "name", "Ines", "request", asked)));
			Launch.Answered(() => history.Any(m => m.Type == ChatType.ReceiveGift && m.Id == asked && m.SenderId == "p_ines"));
		}

		// A start over the data folder, on to the map.
		private static dynamic started(string data)
		{
			dynamic session = StartTests.start(data);
			StartTests.run(session, "tap PlayButton", "frames 300");
			return session;
		}

		// A new data folder holding the tester's saved game host/Saves/ClansOpen.json.
		internal static string clansOpen()
		{
			string dir = AppContext.BaseDirectory;
			while (!File.Exists(Path.Combine(dir, "host", "Saves", "ClansOpen.json")))
			{
				dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
			}
			string data = Directory.CreateTempSubdirectory().FullName;
			Directory.CreateDirectory(Path.Combine(data, "gs"));
			File.Copy(Path.Combine(dir, "host", "Saves", "ClansOpen.json"), Path.Combine(data, "gs", "LocalState.json"));
			return data;
		}
	}
}
