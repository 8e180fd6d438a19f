namespace Game.Tests
{
	// Inside the namespace, so Xunit's Assert wins over the game's own global Assert.
	using System.Collections.Generic;
	using UnityEngine;
	using Xunit;

	public class CoreTests
	{
		[Fact]
		public void FsmRunsChainedActionsInOrderAndEmpties()
		{
			EngineHost.Reset();
			FSM fsm = FSMManager.CreateFSM();
			List<string> ran = new List<string>();
			fsm.Chain(new ActionFunction(() => ran.Add("first")));
			fsm.Chain(new ActionDelay(0.5f));
			fsm.Chain(new ActionFunction(() => ran.Add("second")));
			fsm.PushChain();
			// Pushing the chain runs nothing yet; the first action waits for a frame.
			Assert.Empty(ran);

			EngineHost.RunFrames(1);
			Assert.Equal(new[] { "first" }, ran);
			// After one frame the first action has run and the half-second delay is the current
			// state.
			Assert.Equal("ActionDelay", fsm.GetState().Name);

			// Runs at most 60 frames while the delay passes and the second action runs.
			Assert.True(EngineHost.RunUntil(() => fsm.IsEmpty(), 60));
			Assert.Equal(new[] { "first", "second" }, ran);
			fsm.Shutdown();
		}

		[Fact]
		public void WorldEventsReachRegisteredAndQueuedHandlers()
		{
			EngineHost.Reset();
			List<object> registered = new List<object>();
			List<object> queued = new List<object>();
			System.Action<object> onRegistered = param => registered.Add(param);
			WorldEventManager.RegisterForEvent(WorldEventType.ANIMAL_UNLOCKED, onRegistered);
			WorldEventManager.QueueForEvent(WorldEventType.ANIMAL_UNLOCKED, param => queued.Add(param));

			WorldEventManager.TriggerEvent(WorldEventType.ANIMAL_UNLOCKED, "animalLion");
			WorldEventManager.TriggerEvent(WorldEventType.ANIMAL_UNLOCKED, "animalRhino");
			WorldEventManager.UnRegisterForEvent(WorldEventType.ANIMAL_UNLOCKED, onRegistered);
			WorldEventManager.TriggerEvent(WorldEventType.ANIMAL_UNLOCKED, "animalHippo");

			Assert.Equal(new object[] { "animalLion", "animalRhino" }, registered);
			// The queued handler got only the first trigger; the registered one got each trigger
			// until it was unregistered.
			Assert.Equal(new object[] { "animalLion" }, queued);

			// TICK comes from WorldEventManager itself, once a second: one in a second and a half.
			int ticks = 0;
			WorldEventManager.RegisterForEvent(WorldEventType.TICK, param => ticks++);
			// The frame count spans 1.5 seconds, for instance 90 frames if the frame time were
			// 1/60 second.
			EngineHost.RunFrames((int)(1.5f / EngineHost.FrameTime));
			Assert.Equal(1, ticks);
		}

		[Fact]
		public void LocalizerFillsArgumentsIntoTheText()
		{
			EngineHost.Reset();
			Assert.Equal("Level 07", Localizer.Key("level_title_v0", 7.ToString("00")));
			Assert.Equal("You placed 3!", "you_placed".Key(3.ToString()));
			// A key with no term comes back unchanged.
			Assert.Equal("no_such_term", Localizer.Key("no_such_term"));
		}
	}
}
