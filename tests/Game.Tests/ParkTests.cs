namespace Game.Tests
{
	// Inside the namespace, so Xunit's Assert wins over the game's own global Assert.
	using UnityEngine;
	using Xunit;

	/// <summary>
	/// The safari park and the world map, on the first park and world shipped in Resources.
	/// </summary>
	public class ParkTests
	{
		public ParkTests()
		{
			Launch.WithServices();
			new GameObject("DeviceManager").AddComponent<DeviceManager>();
		}

		[Fact]
		public void FeedingAParkAnimalFillsItsHungerForItsCooldown()
		{
			AnimalHunger hunger = new AnimalHunger(AnimalConfig.instance.GetAnimal("animalLion"));
			// Never fed, so hungry.
			Assert.True(hunger.IsHungry);
			hunger.Feed();
			Assert.False(hunger.IsHungry);

			// The next meal is due one cooldown after this one.
			long fedAt = PlayerState.GetTimer("animalLion");
			Assert.Equal(fedAt + hunger.GetTotalSeconds, hunger.GetHungerTimeUtc);
			Assert.True(hunger.GetTotalSeconds > 0);
		}

		[Fact]
		public void ParkTaskSpendsItsLeavesCompletesAndTheAnimalsRewardIsGiven()
		{
			SafariNodeData node = SafariConfig.instance.WorldList[1].UnlockNodes[0];
			SafariNodeStageData stage = node.Stages[0];
			InventoryExchange exchange = SafariManager.GetExchangeForStage(stage);
			PlayerState.AddLeaves(exchange.Cost);
			int leaves = PlayerState.GetLeavesBalance();

			// The park as SafariManager builds it: the task's scenery under the SafariLoader.
			GameObject loader = new GameObject("SafariLoader");
			SafariSceneryController scenery = new GameObject(node.SceneryName).AddComponent<SafariSceneryController>();
			scenery.transform.SetParent(loader.transform);
			scenery.SceneryNode = node;

			FSM fsm = FSMManager.CreateFSM();
			fsm.PushState(new ActionUpgradePark(stage, exchange), true);
			Assert.Equal(leaves - exchange.Cost, PlayerState.GetLeavesBalance());
			Assert.True(PlayerState.IsParkStepComplete(stage.StageId));
			fsm.Shutdown();

			// The animal's reward (GameConfig.json's NamedRewards: 10 coins for the giraffe), given once when it joins the park.
			int coins = PlayerState.GetHardCurrency();
			ParkReward reward = new ParkReward(node.AnimalName);
			Assert.True(reward.IsAvailable);
			reward.Redeem();
			Assert.Equal(coins + 10, PlayerState.GetHardCurrency());
			Assert.False(new ParkReward(node.AnimalName).IsAvailable);
		}

		[Fact]
		public void AParkDialogStartedWhileATutorialPlaysShowsItsTextAndAnimalAfterThatTutorial()
		{
			MenuManager.Init();
			GameManager.ActionFSM = FSMManager.CreateFSM();
			new GameObject("TutorialManager").AddComponent<TutorialManager>();
			TutorialManager.instance.PlayTutorial("GameIntro-9");
			SafariDialog dialog = new SafariDialog { Id = "giraffe_dialog1", DescriptionLocKey = "giraffe_taskUI_01", AnimalType = SafariDialogAnimalType.TutorialAnimal };
			GameManager.ActionFSM.PushState(new ActionPlaySafariDialog(SafariConfig.instance.WorldList[1].UnlockNodes[0], dialog), true);
			EngineHost.RunFrames(2);

			TutorialManager.instance.EndCurrentTutorial();
			EngineHost.RunFrames(2);
			FTUETalkingPanel panel = MenuManager.GetMenu("GenericSafariDialogReversed").GetComponent<FTUETalkingPanel>();
			Assert.Equal("Giraffe task UI 01", panel.TypingText.TextLabel.text);
			Assert.Equal("animalLion", panel.TutorialAnimalOverride);
			GameManager.ActionFSM.Shutdown();
		}

		[Fact]
		public void EachAnimalUnlockOnTheSamePopupHasACameraThatDrawsTheAnimal()
		{
			CameraManager.Init();
			AnimalUnlockPopupController popup = Object.Instantiate(Resources.Load<GameObject>("Menus/AnimalUnlockPopup")).GetComponent<AnimalUnlockPopupController>();
			// An animal with its animation and its mesh, as the park's are.
			GameObject giraffe = new GameObject("PfGiraffe");
			giraffe.AddComponent<Animation>();
			SkinnedMeshRenderer mesh = new GameObject("body").AddComponent<SkinnedMeshRenderer>();
			mesh.transform.SetParent(giraffe.transform);
			AnimalController animal = giraffe.AddComponent<AnimalController>();
			EngineHost.RunFrames(1);

			for (int unlock = 0; unlock < 2; unlock++)
			{
				float length = popup.ShowAnimalUnlockPopUp("Giraffe", animal);
				// The mesh drawn on the unlock layer, by the camera the popup's canvas renders through.
				Camera camera = popup.AnimalUnlockCanvas.worldCamera;
				Assert.True(camera != null);
				Assert.Equal(1 << LayerMask.NameToLayer("AnimalUnlock"), camera.cullingMask);
				Assert.Equal(LayerMask.NameToLayer("AnimalUnlock"), mesh.gameObject.layer);
				EngineHost.RunFrames(Mathf.CeilToInt(length * 30) + 10);
				Assert.Equal(LayerMask.NameToLayer("World"), mesh.gameObject.layer);
			}
			CameraManager.Shutdown();
		}

		[Fact]
		public void LevelNodesLoadFromTrackInfoAndTheNextLevelAfterTheHighestCompletedIsSelected()
		{
			PlayerState.MaxLevelCompleted = 3;

			// The launch object holds the level node; kept inactive so it doesn't start the game.
			CommonStartup launch = new GameObject("Launch").AddComponent<CommonStartup>();
			launch.gameObject.SetActive(false);
			launch.LevelNodePrefab = Resources.Load<GameObject>("Prefabs/LevelNode");

			Assert.True(TrackManager.LoadWorld(1));
			Assert.Equal(1, TrackManager.FirstLevel);
			Assert.Equal(20, TrackManager.LastLevel);
			// What TrackManager does once the track's piece has arrived.
			TrackManager.LoadLevelNodes(TrackManager.FirstLevel, TrackManager.LastLevel);
			for (int level = 1; level <= 20; level++)
			{
				Assert.NotNull(TrackManager.GetLevelNode(level));
			}
			// TrackInfo: level 4's node stands at (2, 0, 20).
			Assert.Equal(new Vector3(2, 0, 20), TrackManager.GetLevelNode(4).transform.position);
			Assert.True(TrackManager.GetLevelNode(4).Playable);
			Assert.False(TrackManager.GetLevelNode(5).Playable);

			// The map's camera goes to the level after the highest completed.
			CameraManager.Init();
			FSM fsm = FSMManager.CreateFSM();
			fsm.PushState(new ActionCameraToLevelNode(), true);
			Assert.Equal(TrackManager.GetLevelT(4), CameraManager.GetSplinePosition(), 3);
			Assert.NotEqual(TrackManager.GetLevelT(3), CameraManager.GetSplinePosition(), 3);

			fsm.Shutdown();
			CameraManager.Shutdown();
			TrackManager.Shutdown();
		}
	}
}
