namespace Game.Tests
{
	// Inside the namespace, so Xunit's Assert wins over the game's own global Assert.
	using System.IO;
	using Xunit;

	/// <summary>
	/// The live events of GameConfig.json, for a player past level 2 (a saved game, as a tester writes it).
	/// </summary>
	public class EventTests
	{
		// A player who has won levels 1 and 2 and done the giraffe's first two tasks.
		private const string LevelTwoState = "{\"v\":0,\"d\":{\"s\":{\"quests\":{\"park1_giraffe\":{\"state\":2}},\"first_launch\":1," +
			"\"startHardAwarded\":1,\"lastParkLoaded\":\"RnForest_Park_A\",\"tutorialDone\":{\"GameIntro-1\":true,\"GameIntro-6\":true," +
			"\"GameIntro-4\":true,\"GameIntro-PlayButton\":true},\"favoriteCreature\":\"animalLion\",\"progress\":{\"1\":1,\"2\":1}," +
			"\"maxLevel\":2,\"currentLevel\":3,\"levels\":{\"1\":{\"score\":5000,\"stars\":3},\"2\":{\"score\":5000,\"stars\":2}}," +
			"\"inventory\":{\"leaves\":20},\"parkStep\":{\"giraffe_stage1\":true,\"giraffe_stage2\":true}},\"sid\":null,\"sv\":null}}";

		private static dynamic startAtLevelThree()
		{
			string data = Directory.CreateTempSubdirectory().FullName;
			Directory.CreateDirectory(Path.Combine(data, "gs"));
			File.WriteAllText(Path.Combine(data, "gs", "LocalState.json"), LevelTwoState);
			dynamic session = StartTests.start(data);
			StartTests.run(session, "tap PlayButton", "frames 300");
			return session;
		}

		[Fact]
		public void EachEventShowsItsIntroOnceAndItsBadgeOnTheMap()
		{
			dynamic session = startAtLevelThree();
			Assert.Contains("[EventLivesIntroMenu]", (string)session.Show());
			StartTests.run(session, "tap CloseButton");
			Assert.Contains("[EventProgressionIntroMenu]", (string)session.Show());
			StartTests.run(session, "tap CloseButton");
			Assert.Contains("[EventContentIntroMenu]", (string)session.Show());
			StartTests.run(session, "tap PlayButton");
			string screen = session.Show();
			Assert.Contains("[ContentEventMenu]", screen);
			Assert.Contains("TextPanel/Text: Collect <color=#005EFF>blue</color>", screen);
			StartTests.run(session, "tap CloseButton", "tap ContinueButton", "frames 100");
			Assert.Contains("[CollectionEventIntro-2]", (string)session.Show());
			StartTests.run(session, "tap CloseButton", "frames 100");
			screen = session.Show();
			Assert.Contains("CollectionEventBadge(Clone)/Progress: 0/5", screen);
			Assert.Contains("(ProgressionBadgeButton)", screen);
			Assert.Contains("(ContentBadgeButton)", screen);
			StartTests.run(session, "quit");
		}
	}
}
