namespace Game.Tests
{
	// Inside the namespace, so Xunit's Assert wins over the game's own global Assert.
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using Xunit;

	/// <summary>
	/// The shipped levels of the first track (1-20; the second area's are WorldTests'), each played from a saved game at that level as a tester would make it:
	/// the map's Play opens the level, its Play starts it, and matching swaps are taken on its board.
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
			string data = savedGameAt(level);
			TextWriter console = Console.Out;
			var log = new StringWriter();
			Console.SetOut(log);
			try
			{
				dynamic session = StartTests.start(data);
				StartTests.run(session, "tap PlayButton", "frames 300", "tap PlayButton", "frames 200", "tap PlayButton", "frames 300");
				string screen = session.Show();
				Assert.Contains(string.Format("Level {0:00}", level), screen);
				Assert.Contains("AWAITING_MOVE", screen);
				string moves = StartTests.movesLine(screen);
				int[] swap = StartTests.findSwap(screen);
				Assert.NotNull(swap);
				StartTests.run(session, string.Format("swap {0} {1} {2} {3}", swap[0], swap[1], swap[2], swap[3]));
				Assert.NotEqual(moves, StartTests.movesLine(session.Show()));
				StartTests.run(session, "quit");
			}
			finally
			{
				Console.SetOut(console);
			}
			// From the level's load on, the log has no error and no exception.
			string played = log.ToString();
			played = played.Substring(played.IndexOf("Loading level 1_" + level, StringComparison.Ordinal));
			Assert.DoesNotContain("[Error]", played);
			Assert.DoesNotContain("Exception", played);
		}

		/// <summary>
		/// A data folder whose player has won the levels before this one and plays this one next.
		/// </summary>
		private static string savedGameAt(int level)
		{
			string data = Directory.CreateTempSubdirectory().FullName;
			string folder = data;
			Directory.CreateDirectory(Path.Combine(folder, "gs"));
			File.WriteAllText(Path.Combine(folder, "DeviceId"), "0123456789abcdef0123456789abcdef");
			// The track won up to its last level, so no first-time tutorial or park task comes first, and today's calendar day
			// and the live events' intros seen; Play opens the level picked.
			int won = 19;
			string stars = string.Join(",", Enumerable.Range(1, won).Select(n => "\"" + n + "\":{\"stars\":3}"));
			File.WriteAllText(Path.Combine(folder, "gs", "LocalState.json"), "{\"v\":0,\"d\":{\"s\":{\"first_launch\":1,\"calendar_last_day\":99999999,\"piggyBankIntroViewed\":true,\"piggyBankTimer\":1700000000,"
				+ "\"event_intro_happy_hour_1\":true,\"event_intro_progression_1\":true,\"event_intro_content_1\":true,\"event_intro_collection_1\":true,\"sharedIds\":\"0123456789abcdef0123456789abcdef:\",\"inventory\":{\"leaves\":0}," +
				"\"tutorialDone\":{\"GameIntro-1\":true,\"GameIntro-6\":true,\"GameIntro-4\":true,\"GameIntro-PlayButton\":true}," +
				"\"parkStep\":{\"giraffe_stage1\":true},\"quests\":{\"park1_giraffe\":{\"state\":2}},\"lastParkLoaded\":\"RnForest_Park_A\"," +
				"\"progress\":{\"1\":" + won + "},\"maxLevel\":" + won + ",\"currentLevel\":" + level + ",\"levels\":{" + stars + "}},\"sid\":null,\"sv\":null}}");
			return data;
		}
	}
}
