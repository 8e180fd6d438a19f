namespace Game.Tests
{
	// Inside the namespace, so Xunit's Assert wins over the game's own global Assert.
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using Xunit;

	/// <summary>
	/// The shipped levels of the first track, each played from a saved game as a tester would make it: the map's level
	/// node opens the level, its Play starts it, the board reaches play and matching swaps are taken on it.
	/// </summary>
	public class TrackLevelTests
	{
		public static IEnumerable<object[]> Levels()
		{
			return Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Resources", "Json"), "1_*.json")
				.Select(f => int.Parse(Path.GetFileNameWithoutExtension(f).Substring(2))).Where(n => n <= 20).OrderBy(n => n).Select(n => new object[] { n });
		}

		[Theory]
		[MemberData(nameof(Levels))]
		public void ShippedLevelLoadsAndIsPlayed(int level)
		{
			string played = logOf(() =>
			{
				dynamic session = StartTests.start(savedGame());
				StartTests.run(session, "tap PlayButton", "frames 300", "tap level_" + level, "frames 100", "tap PlayButton", "frames 300");
				string screen = session.Show();
				// A start may roll the lucky chest (levels 7 and 19 here): its Continue goes on with the start.
				if (screen.Contains("LUCKY_CHEST"))
				{
					StartTests.run(session, "tap ChestContinueButton", "frames 300");
					screen = session.Show();
				}
				Assert.Contains(string.Format("Level {0:00}", level), screen);
				Assert.Contains("AWAITING_MOVE, PLAY_BOARD", screen);
				string moves = StartTests.movesLine(screen);
				int[] swap = StartTests.findSwap(screen);
				Assert.NotNull(swap);
				StartTests.run(session, string.Format("swap {0} {1} {2} {3}", swap[0], swap[1], swap[2], swap[3]));
				Assert.NotEqual(moves, StartTests.movesLine(session.Show()));
				StartTests.run(session, "quit");
			});
			// From the level's load on, the log has no error and no exception.
			played = played.Substring(played.IndexOf("Loading level 1_" + level, StringComparison.Ordinal));
			Assert.DoesNotContain("[Error]", played);
			Assert.DoesNotContain("Exception", played);
		}

		[Fact]
		public void LevelSixteenIsWonWithTheSpidersWebsStillOnTheBoard()
		{
			// The tester's saved game with level 15 won: the last goal is met while webs hold pieces, and the win
			// resolves those webs.
			dynamic session = StartTests.start(ClanSocialTests.clansOpen());
			StartTests.run(session, "tap PlayButton", "frames 300", "tap level_16", "frames 100", "tap PlayButton", "frames 300",
				"swap 3 0 3 1", "swap 2 2 3 2");
			Assert.Matches("[a-z]#", (string)session.Show());
			StartTests.run(session, "swap 0 3 1 3", "frames 300");
			Assert.Contains("[TotemMenu]", (string)session.Show());
			StartTests.run(session, "quit");
		}

		[Theory]
		// Level 4: the popsicle, eight rocks and the six ice tiles the board holds.
		[InlineData(4, "swap 2 3 2 4", "swap 5 4 6 4", "swap 5 3 5 4", "swap 3 1 3 2")]
		// Level 7: twenty red and twenty green pieces, both colours of the level's default set.
		[InlineData(7, "swap 3 0 3 1", "swap 3 4 4 4", "swap 2 4 3 4", "swap 5 3 5 4", "swap 3 4 4 4", "swap 1 1 1 2", "swap 5 5 5 6", "swap 4 1 4 2", "swap 1 1 2 1",
			"swap 3 3 3 4", "swap 3 0 3 1")]
		// Level 13: its two dual alternators (broken in their reward state), five flans and four colour blocks.
		[InlineData(13, "swap 4 5 4 6", "swap 0 4 0 5", "swap 2 2 2 3", "swap 5 4 5 5", "swap 2 4 2 5", "swap 2 3 2 4", "swap 4 3 4 4", "swap 4 1 4 2", "swap 6 4 6 5",
			"swap 3 3 4 3", "swap 4 1 4 2", "swap 2 5 2 6", "swap 2 1 2 2", "swap 2 1 3 1")]
		// Level 14: its lava cake's three hits, the mini amulets' four and the large amulet's four.
		[InlineData(14, "swap 3 5 3 6", "swap 3 1 4 1", "swap 3 2 4 2", "swap 1 1 2 1")]
		public void LevelIsWonFromTheSavedGameThatPlaysIt(int level, params string[] swaps)
		{
			dynamic session = ChestTests.playNextLevel(WorldTests.FirstParkDone, level - 1);
			StartTests.run(session, swaps.Concat(new[] { "frames 300" }).ToArray());
			Assert.Matches(@"\[(TotemMenu|PostgameMenu)\]", (string)session.Show());
			StartTests.run(session, "quit");
		}

		[Fact]
		public void LevelSixteensWebBuilderLeavesThePieceItWalksOffInItsCocoon()
		{
			// Each carrier starts over a cocoon, as each of its moves leaves it. The builder walks off (0, 5) onto (1, 5) at
			// the first swap, and the red piece it stood on stays held in the cocoon there, not fallen out still locked; the
			// matches beside it three swaps later break the cocoon, and the tile holds a free piece.
			dynamic session = StartTests.start(ClanSocialTests.clansOpen());
			StartTests.run(session, "tap PlayButton", "frames 300", "tap level_16", "frames 100", "tap PlayButton", "frames 300",
				"swap 0 3 0 4");
			Assert.Contains("\n  5  r# r# ", (string)session.Show());
			StartTests.run(session, "swap 2 5 2 6", "swap 3 1 4 1", "swap 3 2 4 2");
			Assert.Matches("\n  5  [BRGOPY]  ", (string)session.Show());
			StartTests.run(session, "quit");
		}

		[Fact]
		public void LayeredBlockReadsBackTheHitsItIsWrittenWith()
		{
			UnityEngine.EngineHost.Reset();
			GameResourceManager resources = new UnityEngine.GameObject("GameResources").AddComponent<GameResourceManager>();
			RockView rocks = new UnityEngine.GameObject("rocks").AddComponent<RockView>();
			rocks.Model = new RockModel { Type = BlockTypes.ROCK, Breaks = 1 };
			resources.BlockTable["rocks"] = rocks;
			BlockModel written = resources.GetBlockModel("rocks");
			((LayeredBlockModel)written).Breaks = 3;

			BlockModel read = BlockModel.FromJsonData(LitJson.JsonMapper.ToObject(written.ToJson(true)));

			Assert.Equal(3, ((LayeredBlockModel)read).Breaks);
		}

		[Fact]
		public void LootWithoutAPieceIsCopiedWithItsBoard()
		{
			// Level 8's reward loot with its piece left out: the board's copy, written in the compact form and read back,
			// keeps the entry without a piece.
			UnityEngine.EngineHost.Reset();
			string json = System.Text.RegularExpressions.Regex.Replace(new ResourceLevel(LevelConfig.GetLevelName(8), false).GetJson(),
				"\"b\":\\s*\\{\\s*\"name\":\\s*\"any_rocket\"\\s*\\},", "");
			BoardModel board = JsonLoadingUtil.LoadLevelFromJson(json).BoardModel;

			BoardModel copy = BoardModel.Copy(board);

			Assert.Null(copy.RewardLoots[0].Block);
			Assert.Equal(1f, copy.RewardLoots[0].Value);
		}

		/// <summary>
		/// The game's log (written to the console) while the action runs.
		/// </summary>
		internal static string logOf(Action action)
		{
			TextWriter console = Console.Out;
			var log = new StringWriter();
			Console.SetOut(log);
			try
			{
				action();
			}
			finally
			{
				Console.SetOut(console);
			}
			return log.ToString();
		}

		/// <summary>
		/// A data folder whose player has won the first track (its tasks done, today's calendar day and the live events' intros seen), so the
		/// map's level_N picks any of its levels.
		/// </summary>
		internal static string savedGame()
		{
			string data = Directory.CreateTempSubdirectory().FullName;
			Directory.CreateDirectory(Path.Combine(data, "gs"));
			File.WriteAllText(Path.Combine(data, "gs", "LocalState.json"), "{\"v\":0,\"d\":{\"s\":{\"calendar_last_day\":99999999,\"piggyBankIntroViewed\":true,\"piggyBankTimer\":1700000000,\"event_intro_happy_hour_1\":true,"
				+ "\"event_intro_progression_1\":true,\"event_intro_content_1\":true,\"event_intro_collection_1\":true,\"quests\":{\"park1_giraffe\":{\"state\":3}},"
				+ "\"displayVersion\":1,\"first_launch\":1,\"startHardAwarded\":1,\"lastParkLoaded\":\"RnForest_Park_A\",\"tutorialDone\":{\"GameIntro-1\":true,"
				+ "\"GameIntro-6\":true,\"GameIntro-4\":true,\"GameIntro-PlayButton\":true,\"GameIntro-12\":true},\"favoriteCreature\":\"animalLion\",\"progress\":{\"1\":20},"
				+ "\"maxLevel\":20,\"currentLevel\":21,\"levels\":{\"20\":{\"score\":5000,\"stars\":3}},\"inventory\":{\"leaves\":0},"
				+ "\"parkStep\":{\"giraffe_stage1\":true,\"giraffe_stage2\":true,\"giraffe_stage3\":true}},\"sid\":null,\"sv\":null}}");
			return data;
		}
	}
}
