/*
 * Tests the gs runtime behind the game's services: PlayerState surviving a relaunch, a server
 * update asked for before init, a quest completed from a stats requirement, and the delta
 * functions of gs.data. The descriptor helper builds an init descriptor from a quest config, a
 * state0 loaded from resources and a mapping that puts BulletproofQuestManager in place of the
 * quest manager. Tests that relaunch pass in the folder the first launch returned, so the second
 * launch reads what the first one saved.
 */
namespace Game.Tests
{
	// Inside the namespace, so Xunit's Assert wins over the game's own global Assert.
	using System.Collections.Generic;
	using UnityEngine;
	using gs;
	using gs.data;
	using Xunit;

	public class GsRuntimeTests
	{
		// The descriptor as M3AClient builds it, with the given config0.
		private static IDictionary<string, object> descriptor(string config0)
		{
			// The 'di' entry maps the QuestManager type to BulletproofQuestManager, which the
			// quest test checks by type name; config0 is parsed strictly, so callers pass
			// double-quoted JSON.
			IDictionary<string, object> descriptor = JSON.LaxParse<IDictionary<string, object>>(
				"{'gameId': 'safarismash', 'di': {'gs.quest.QuestManager': 'BulletproofQuestManager'}, 'deviceIdentifier': 'device1'}");
			descriptor["config0"] = JSON.Parse<object>(config0);
			descriptor["state0"] = JSON.Parse<object>(Resources.Load<TextAsset>("GameServices/state0").text);
			return descriptor;
		}

		[Fact]
		public void PlayerStateValueSurvivesRestart()
		{
			// The returned folder is kept so that the relaunch below reads the state this launch
			// pushed.
			string folder = Launch.WithServices();
			PlayerState.MaxLevelCompleted = 12;
			// The push to the services waits for the end of the frame.
			EngineHost.RunFrames(1);

			Launch.WithServices(folder);

			Assert.Equal(12, PlayerState.MaxLevelCompleted);
		}

		[Fact]
		public void AServerUpdateAskedBeforeInitDoesNotStopLaterOnes()
		{
			// A new program's client, asked to update before its init.
			string folder = Launch.NewInstall();
			Launch.EmptyServices();
			ServiceManager.M3AClient.UpdateServer();
			EngineHost.RunFrames(1);

			// Init after the early UpdateServer; the value that survives the relaunch shows that
			// later pushes still reach the services.
			ServiceManager.M3AClient.InitService(null);
			PlayerState.MaxLevelCompleted = 12;
			EngineHost.RunFrames(1);

			Launch.WithServices(folder);
			Assert.Equal(12, PlayerState.MaxLevelCompleted);
		}

		[Fact]
		public void BulletproofQuestCompletesFromItsRequirements()
		{
			Launch.NewInstall();
			GS.Init(descriptor("{'quests': {'q1': {'completion': {'wins': {'eval': 'stats.global.wins', 'target': 3}}}}}".Replace('\'', '"')), null, null);
			gs.quest.QuestManager quests = GS.Api.QuestManager;
			Assert.Equal("BulletproofQuestManager", quests.GetType().Name);

			Assert.True(quests.ActivateQuest("q1"));
			// With 2 wins against a target of 3, q1 stays open; at 3 the next RunChecks completes
			// it.
			Data.Set<object>(GS.Api.State, "stats.global.wins", 2);
			quests.RunChecks();
			Assert.False(quests.IsCompleted("q1"));

			Data.Set<object>(GS.Api.State, "stats.global.wins", 3);
			quests.RunChecks();
			Assert.True(quests.IsCompleted("q1"));
		}

		[Fact]
		public void DeltaRoundTrip()
		{
			IDictionary<string, object> from = JSON.Parse<IDictionary<string, object>>("{\"moves\": 20, \"goals\": {\"red\": 5, \"blue\": 3}, \"old\": true, \"tiles\": [1, 2]}");
			IDictionary<string, object> to = JSON.Parse<IDictionary<string, object>>("{\"moves\": 25, \"goals\": {\"red\": 5, \"green\": 4}, \"tiles\": [1, 2, 3], \"new\": \"x\"}");

			// The delta from from to to, applied to from, should rebuild to: moves 20 becomes 25,
			// blue and old go, green and new arrive, tiles grows to 3 items. An empty delta from
			// result to to confirms they match, and from still holding 20 shows that ApplyDelta
			// left its source unchanged; the JSON numbers are read back as long, hence 25L.
			IDictionary<string, object> result = Data.ApplyDelta(from, Data.GetDelta(from, to));

			Assert.Equal(25L, result["moves"]);
			Assert.Equal(4L, Data.Get<long>(result, "goals.green"));
			Assert.False(Data.Has(result, "goals.blue"));
			Assert.False(result.ContainsKey("old"));
			Assert.Equal(3, Data.Get<IList<object>>(result, "tiles").Count);
			Assert.Empty(Data.GetDelta(result, to));
			Assert.Equal(20L, from["moves"]);
		}
	}
}
