namespace Game.Tests
{
	// Inside the namespace, so Xunit's Assert wins over the game's own global Assert.
	using System.Text.RegularExpressions;
	using Xunit;

	/// <summary>
	/// The card chests on the map: the timed chest from the HUD's badge and the chest on a level's node, opened card
	/// by card, and the lucky chest a level's start rolls, through the host's Session over a saved game.
	/// </summary>
	public class ChestTests
	{
		// A chest opened before and the card tutorial done: a chest closes back to where it was opened, not into the park.
		private static readonly string TutorialDone = WorldTests.FirstParkDone.Replace("\"favoriteCreature\"", "\"CardTutorialStep\":3,\"favoriteCreature\"");

		[Fact]
		public void TheTimedChestOpensWhenReadyGivesItsCardsAndStartsItsTimer()
		{
			dynamic session = WorldTests.start(WorldTests.FirstParkDone);
			StartTests.run(session, "tap PlayButton", "frames 200", "tap ChestButton", "frames 30");
			Assert.Contains("(LowChestButton) Collect", (string)session.Show());

			// The first chest opened is the first-time chest: its cards from the config, one a tap, then all of them.
			StartTests.run(session, "tap LowChestButton", "frames 120", "tap ScreenButton", "frames 120");
			Assert.Contains("Card/Count: x20", (string)session.Show());
			StartTests.run(session, "tap ScreenButton", "frames 60", "tap ScreenButton", "frames 60");
			string screen = session.Show();
			Assert.Contains("Overview/Row1/OverviewCard(Clone)/Count: x1", screen);
			Assert.Contains("Balances/Coins: 20", screen);

			// Closed, the card tutorial's park, closed back to the map: the chest's time runs.
			StartTests.run(session, "tap ScreenButton", "frames 200", "tap CloseButton", "frames 100", "tap ChestButton", "frames 30");
			screen = session.Show();
			Assert.DoesNotContain("[CardChestOpenMenu]", screen);
			Assert.Matches(new Regex(@"\(LowChestButton\) 0[01]:\d\d"), screen);
			StartTests.run(session, "quit");
		}

		[Fact]
		public void TheStoresHighChestIsBoughtWithCoinsAndOpened()
		{
			dynamic session = WorldTests.start(TutorialDone.Replace("\"favoriteCreature\"", "\"chest_count\":1,\"hardCurrency\":{\"free\":150},\"favoriteCreature\""));
			StartTests.run(session, "tap PlayButton", "frames 200", "tap ChestButton", "frames 30", "tap HighChestButton", "frames 120");
			StartTests.run(session, "tap ScreenButton", "frames 200", "tap ScreenButton", "frames 100", "tap ScreenButton", "frames 100", "tap ScreenButton", "frames 100", "tap ScreenButton", "frames 100");
			// Its four cards, the last in the overview's second row; 100 coins spent, the cards' coins given.
			string screen = session.Show();
			Assert.Contains("Overview/Row2/OverviewCard(Clone)/Count: x", screen);
			Assert.Contains("Balances/Coins: 135", screen);
			StartTests.run(session, "tap ScreenButton", "frames 100");
			Assert.Contains("(HighChestButton) 100", (string)session.Show());
			StartTests.run(session, "quit");
		}

		[Fact]
		public void WinningTheLevelTheNodeChestStandsOnOpensIt()
		{
			// Level 14 won and a chest opened before: a low chest stands on level 15, the next node.
			dynamic session = winNextLevel(TutorialDone, 14, ",\"chest_count\":1");
			Assert.Contains("[CardChestOpenMenu]", (string)session.Show());
			StartTests.run(session, "tap ScreenButton", "frames 200", "tap ScreenButton", "frames 100", "tap ScreenButton", "frames 100");
			// The low chest's two cards, ten coins each (the config's common coins), given as it opened.
			string screen = session.Show();
			Assert.Equal(2, Regex.Matches(screen, @"Overview/Row1/OverviewCard\(Clone\)/Count: x10").Count);
			Assert.Contains("Balances/Coins: 25", screen);
			StartTests.run(session, "tap ScreenButton", "frames 100");
			Assert.DoesNotContain("[CardChestOpenMenu]", (string)session.Show());
			StartTests.run(session, "quit");
		}

		[Fact]
		public void TheLuckyChestRolledAtALevelsStartIsDismissedAndTheLevelPlays()
		{
			dynamic session = luckyChestLevel();
			string screen = session.Show();
			Assert.Contains("board 7x7, SHIFTING, LUCKY_CHEST", screen);
			Assert.Contains("(ChestContinueButton)", screen);
			StartTests.run(session, "tap ChestContinueButton", "frames 300");
			screen = session.Show();
			Assert.Contains("AWAITING_MOVE, PLAY_BOARD", screen);
			int[] swap = StartTests.findSwap(screen);
			StartTests.run(session, string.Format("swap {0} {1} {2} {3}", swap[0], swap[1], swap[2], swap[3]));
			Assert.NotEqual(StartTests.movesLine(screen), StartTests.movesLine(session.Show()));
			StartTests.run(session, "quit");
		}

		[Fact]
		public void GivingUpALevelWithItsLuckyChestWarnsThatTheChestIsLost()
		{
			dynamic session = luckyChestLevel();
			// The chest dismissed, swaps that leave two of the level's 20 red pieces unbroken spend its 25 moves.
			StartTests.run(session, "tap ChestContinueButton", "frames 300", "swap 5 3 5 4", "swap 4 2 5 2", "swap 0 4 0 5", "swap 1 1 1 2",
				"swap 1 2 1 3", "swap 0 3 0 4", "swap 1 5 2 5", "swap 3 4 4 4", "swap 2 1 2 2", "swap 1 4 2 4", "swap 6 3 6 4", "swap 1 4 2 4",
				"swap 1 3 2 3", "swap 0 4 0 5", "swap 3 2 3 3", "swap 5 1 6 1", "swap 0 6 1 6", "swap 2 4 3 4", "swap 4 2 4 3", "swap 4 2 5 2",
				"swap 2 5 2 6", "swap 4 0 5 0", "swap 4 3 4 4", "swap 2 6 3 6", "swap 3 3 3 4", "frames 100", "tap CloseButton", "frames 100");
			Assert.Contains("[WarnChestInProgressPopup]", (string)session.Show());
			// Its Close gives the level up.
			StartTests.run(session, "tap WarnChestInProgressPopup/CloseButton", "frames 200");
			Assert.Contains("[ReplayMenu]", (string)session.Show());
			StartTests.run(session, "quit");
		}

		// Level 7 played from the map of the first park's saved game: its start (seed 1) rolls the lucky chest.
		private static dynamic luckyChestLevel()
		{
			dynamic session = WorldTests.start(WorldTests.FirstParkDone);
			StartTests.run(session, "tap PlayButton", "frames 300", "tap level_7", "frames 100", "tap PlayButton", "frames 300");
			return session;
		}

		// From the saved state with level `won` the last won: the next level's Play, swaps that match until its goals are
		// met, the friends' totem closed and the post-game's Next, back on the map (where a chest on that level opens).
		internal static dynamic winNextLevel(string state, int won, string more = "")
		{
			dynamic session = playNextLevel(state, won, more);
			string screen = session.Show();
			for (int i = 0; i < 30 && !screen.Contains("Goal/Text: \n"); i++)
			{
				int[] swap = StartTests.findSwap(screen);
				StartTests.run(session, string.Format("swap {0} {1} {2} {3}", swap[0], swap[1], swap[2], swap[3]));
				screen = session.Show();
			}
			StartTests.run(session, "frames 300", "tap CloseButton", "frames 100", "tap NextButton", "frames 300");
			return session;
		}

		// From the saved state with level `won` the last won: the map's Play and the pre-game menu's Play start the next level.
		internal static dynamic playNextLevel(string state, int won, string more = "")
		{
			dynamic session = WorldTests.start(state.Replace("\"progress\":{\"1\":20},\"maxLevel\":20,\"currentLevel\":21",
				"\"progress\":{\"1\":" + won + "},\"maxLevel\":" + won + ",\"currentLevel\":" + (won + 1) + more));
			StartTests.run(session, "tap PlayButton", "frames 200", "tap PlayButton", "frames 200", "tap PlayButton", "frames 200");
			return session;
		}
	}
}
