using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Static manager to set up the Safari Park content based on persisted player state.
/// 
/// This class is an interface to allow other game systems to request safari park content be loaded into the TrackLoader.
/// 
/// For SAFARI_PARKS: Create all of the nodes for the park.
/// 
/// For CONTENT_EVENT: If there's an active special event, create all of the level nodes for that event.
/// 
/// After the park is created, create all of the props as indicated by the player's state.
/// </summary>
public static class SafariManager
{	public static GameObject LoaderObject;  // An empty gamobject into which all content will be put.

    /// <summary>
    /// Parsed from Resources on Init and cleared on Shutdown. Until then every Get*Nodes lookup
    /// returns null or identity.
    /// </summary>
    private static SafariInfo _parkInfo;

    public delegate void SpawnCB(List<SafariSubObjectController> spawn);

    /// <summary>
    /// The active data for the park in the game world.
    /// </summary>
    public static SafariData CurrentData { get; private set; }

    /// <summary>
    /// Props created in the park that know how to handle their own unlock state.
    /// </summary>
    public static List<SafariSceneryController> _parkProps;

    /// <summary>
    /// Start up the safari park 'loader'
    /// </summary>

    public static void Init()
    {
        // Only the first call after start or Shutdown does any work; later calls are no-ops.
        if (LoaderObject == null)
        {
            // Create the placeholder Safari info from the readonly resources.
            if (_parkInfo == null)
            {
                TextAsset jsonData = Resources.Load("SafariInfo") as TextAsset;
                if (jsonData != null)
                {
                    _parkInfo = JsonUtility.FromJson<SafariInfo>(jsonData.text);
                    // The parsed SafariInfo holds its own copy of the data, so the text asset can
                    // be released.
                    Resources.UnloadAsset(jsonData);
                }
            }
            // The assert does not stop Init; the loader is still created and node lookups then
            // return null.
            Assert.That(_parkInfo != null, "No SafariInfo is found.");

            // Create the target object and set the safari loader to monitor it.
            LoaderObject = new GameObject();
            if (LoaderObject != null)
            {
                LoaderObject.name = "SafariLoader";
                SafariLoader loader = LoaderObject.AddComponent<SafariLoader>();
            }
        }	
	}

    /// <summary>
    /// Unload the safari park and prepare it for unload.
    /// </summary>
    public static void Shutdown()
    {
        // Must run before LoaderObject is destroyed, because UnloadPark despawns the model through
        // LoaderObject.
        UnloadPark(SafariParkLoadType.SAFARI_PARK);
        if (LoaderObject != null)
        {
            GameObject.Destroy(LoaderObject);
            LoaderObject = null;
        }

        _parkInfo = null;
        CurrentData = null;
    }

    /// <summary>
    /// Load the specified safari park.
    /// </summary>
    /// <param name="data"></param>
    public static void LoadPark(SafariData data, SafariParkLoadType loadType, bool inFromMap = false)
    {
        if (data != null && !string.IsNullOrEmpty(data.PrefabName))
        {
            // Set before spawning because the spawn callback (InitTrack) reads CurrentData, not
            // the argument. The earlier model is not despawned here; only UnloadPark despawns.
            CurrentData = data;

            string name = FullPrefabName(data.PrefabName);
            // The returned id is kept on the data so UnloadPark can despawn this model later.
            data.ModelUID = AssetLoader.Spawn<SafariLoader>(LoaderObject, name, ((trackObj) =>
            {
                if (trackObj != null)
                {
                    InitTrack(trackObj, loadType); ;
                }
                else
                {
                    Log.Warning(typeof(TrackManager), "Track " + name + " failed to load. Loading placeholder.");
                }
            }));

            // While assets are still loading, completion is checked again on each idle event.
            // CheckLoadComplete unregisters itself once everything is initialized.
            if (ServiceManager.AssetManager.IsBusy() == true)
            {
                ServiceManager.AssetManager.IdleEvent.Register(CheckLoadComplete);
            }
            else
            {
                CheckLoadComplete();
            }
        }
    }

    public static void CheckLoadComplete()
    {
        bool isComplete = true;

        // Check if all of the props are created.
        if (_parkProps != null && _parkProps.Count > 0)
        {
            for (int i = 0; i < _parkProps.Count; i++)
            {
                // Null entries are ignored; any prop not yet Initialized keeps the load
                // incomplete.
                if (_parkProps[i] != null && _parkProps[i].Initialized == false)
                {
                    // Not all props are loaded yet.  Return and wait for the next callback.
                    isComplete = false;
                    break;
                }
            }
        }

        // if all of the props are now initialized, and there isn't a context where AssetLoader is busy, we're done with the load.
        if (isComplete && ServiceManager.AssetManager.IsBusy() == false)
        {
            ProfileTimer.StopTimer("FirstLoad");
            // Unregistering stops later idle events from rerunning the terrain and prop pass.
            ServiceManager.AssetManager.IdleEvent.UnRegister(CheckLoadComplete);

            //Update terrain color
            if (CurrentData != null && CurrentData.Model != null)
            {
                TerrainController terrain = CurrentData.Model.GetComponent<TerrainController>();
                if (terrain != null)
                {
                    //Will hide the terrain if needed
                    terrain.InitializeTerrainMaterials();

                    //Update Terrain if park is complete
                    if (SafariManager.IsParkComplete(CurrentData.Name))
                    {
                        terrain.SetToParkComplete();
                    }
                }
            }

            //Update props based on terrain changes
            if (_parkProps != null && _parkProps.Count > 0)
            {
                // Runs after the terrain update, so props react to the terrain's final state.
                for (int i = 0; i < _parkProps.Count; i++)
                {
                    //Hide extra animation
                    _parkProps[i].HideAnimatedMesh();

                    //Check to see if the TerrainPointController intro animation needs to play
                    _parkProps[i].CheckForIntroAnim();
                }
            }
        }
    }

    /// <summary>
    /// "Name" property is the refName from the blueprint.
    ///  But prefab has a suffix that we must account for.
    /// </summary>
    /// <param name="prefabName"></param>
    /// <returns></returns>
    public static string FullPrefabName(string prefabName)
    {
        string name = prefabName;

        // A name already ending in ".prefab" is kept as is. Any other name gets the world map
        // suffix, e.g. "Park1" becomes "Park1" + WORLD_MAP_SUFFIX_EXT.
        if (!name.EndsWith(".prefab"))
        {
            name = prefabName + GameConst.WORLD_MAP_SUFFIX_EXT;
        }

        return name;
    }

    /// <summary>
    /// Given a safari park prefab, place it in the world and create its content for the load type.
    /// </summary>
    /// <param name="trackObj"></param>
    private static void InitTrack(GameObject trackObj, SafariParkLoadType loadType)
    {
        if (trackObj != null)
        {
            SafariData data = CurrentData;
            if(data != null)
            {
                // Put this track prefab in the right place in the world.
                data.Model = trackObj;
                trackObj.transform.position = data.ParkOffset;

                SafariParkController park = trackObj.AddComponent<SafariParkController>();
                if (park != null)
                {
                    park.Init(data);
                }

                //Add TerrainController
                trackObj.AddComponent<TerrainController>();

                //Create scenery acording to player's current state
                switch (loadType)
                {
                    // The load type only decides which nodes are created; the model, controller
                    // and terrain are set up the same for both.
                    case SafariParkLoadType.SAFARI_PARK:
                        LoadNodes();
                        break;
                    case SafariParkLoadType.CONTENT_EVENT:
                        LoadLevelNodesForContentEvent();
                        break;
                    default:
                        Log.Warning(typeof(SafariManager), "Load type for safari park not found: " + loadType);
                        break;
                }
                
            }
        }
	}

	public static bool IsLoaded(string refName)
	{
		return (CurrentData != null && CurrentData.Name == refName);
	}

    /// <summary>
    /// Makes the park of the player's world the current one; false when there is none.
    /// </summary>
    public static bool SetCurrentParkData()
    {
        CurrentData = SafariConfig.GetSafariDataByIndex(GameManager.GetPlayerWorldIndex());
        return CurrentData != null;
    }

    /// <summary>
    /// Where the map's camera spline stands at the current park.
    /// </summary>
    public static float GetStartSplineT()
    {
        return CurrentData != null ? CurrentData.SplineOffset : 0f;
    }

    public static int GetCurrentWorldIndex()
    {
        return TrackManager.WorldIndex;
    }

    public static int GetWorldIndex(string parkName)
    {
        // Returns -1 when the config is missing or no park has this name.
        int index = -1;
        if(SafariConfig.instance != null && SafariConfig.instance.WorldList != null)
        {
            List<SafariData> worldList = SafariConfig.instance.WorldList;
            for(int i = 0; i < worldList.Count; i++)
            {
                if(worldList[i].Name == parkName)
                {
                    index = i;
                    break;
                }
            }
        }
        return index;
    }

    /// <summary>
    /// Create a level node for each level in active the special event.
    /// </summary>
    private static void LoadLevelNodesForContentEvent()
    {
        if (CurrentData != null && CurrentData.Model != null)
        {
            PRTransform[] animalNodes = GetAnimalNodes(CurrentData.Name);
            PrefabPoolManager levelNodes = TrackManager.LevelNodePool;
            if (levelNodes != null)
            {
                // Spawn exactly the same number of nodes as there are levels for the special event.
                ContentEvent activeEvent = ServiceManager.SocialEventsManager.GetActiveEvent<ContentEvent>(); ;
                if(activeEvent != null && ContentEventMenuController.instance != null)
                {
                    List<string> levels = activeEvent.Levels;

                    if (animalNodes != null && levels != null)
                    {
                        GameObject levelNodePrefab = CommonStartup.instance.LevelNodePrefab;

                        for (int i = 0; i < levels.Count; i++)
                        {
                            // Levels beyond the available animal nodes are not shown. With 5
                            // levels and 3 nodes, only levels 1 to 3 get nodes.
                            if(i < animalNodes.Length)
                            {
                                PRTransform levelNodeTransform = animalNodes[i];
                                GameObject levelNodeInstance = levelNodes.Spawn(levelNodePrefab, levelNodeTransform.pos, levelNodeTransform.rot);
                                if (levelNodeInstance != null)
                                {
                                    levelNodeInstance.transform.position = levelNodeTransform.pos + CurrentData.ParkOffset;
                                    // The node's own rotation is replaced by a fixed -90 degree
                                    // yaw, so every event level node faces the same way.
                                    levelNodeInstance.transform.rotation
                                                        = Quaternion.Euler(new Vector3(0, -90.0f, 0));
                                    // SetParent keeps the world pose set just above.
                                    levelNodeInstance.transform.SetParent(CurrentData.Model.transform);

                                    //Initiate the node
                                    LevelNode data = levelNodeInstance.GetComponent<LevelNode>();
                                    // Level numbers passed to the node are 1-based.
                                    data.ContentEventInit(i + 1, levels[i]);
                                    ContentEventMenuController.instance.AddLevelNode(data);
                                }
                            }
                        }
                        // Called even when no level node could be spawned.
                        ContentEventMenuController.instance.LoadAnimal();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Stops at the first park with this name, even if that park is locked.
    /// </summary>
    public static bool IsParkUnlocked(string parkName)
    {
        bool isUnlocked = false;
        if (SafariConfig.instance != null && SafariConfig.instance.WorldList != null)
        {
            for (int i = 0; i < SafariConfig.instance.WorldList.Count; i++)
            {
                SafariData data = SafariConfig.instance.WorldList[i];
                if (data != null && data.Name == parkName)
                {
                    if (data.IsUnlocked())
                    {
                        isUnlocked = true;
                    }
                    break;
                }
            }
        }
        return isUnlocked;
    }

    /// <summary>
    /// Without a break the last park with this name wins. Returns null when none matches or its
    /// Model was never assigned.
    /// </summary>
    public static GameObject GetParkGameObject(string parkName)
    {
        // first get the park data with the passed in name
        GameObject data = null;
        if (SafariConfig.instance != null && SafariConfig.instance.WorldList != null)
        {
            for (int i = 0; i < SafariConfig.instance.WorldList.Count; i++)
            {
                SafariData worldData = SafariConfig.instance.WorldList[i];
                if (worldData != null && worldData.Name == parkName)
                {
                    data = worldData.Model;
                }
            }
        }

        return data;
    }

    public static string GetParkLocKey(string parkName)
    {
        string locKey = string.Empty;
        if (SafariConfig.instance != null && SafariConfig.instance.WorldList != null)
        {
            for (int i = 0; i < SafariConfig.instance.WorldList.Count; i++)
            {
                SafariData data = SafariConfig.instance.WorldList[i];
                if (data != null && data.Name == parkName)
                {
                    locKey = data.LocalizationKey;
                    break;
                }
            }
        }

        return locKey;
    }

    public static bool IsParkComplete(string parkName)
    {
        bool isCompleted = false;
        if (SafariConfig.instance != null && SafariConfig.instance.WorldList != null)
        {
            for (int i = 0; i < SafariConfig.instance.WorldList.Count; i++)
            {
                SafariData data = SafariConfig.instance.WorldList[i];
                if (data != null && data.Name == parkName)
                {
                    if (data.IsComplete())
                    {
                        isCompleted = true;
                    }
                    break;
                }
            }
        }
        return isCompleted;
    }

    /// <summary>
    /// Returns the first park in WorldList order that is unlocked and has a purchase, or an empty
    /// string.
    /// </summary>
    public static string GetParkWithAvailablePurchase()
    {
        string unlockedPark = string.Empty;
        if (SafariConfig.instance != null && SafariConfig.instance.WorldList != null)
        {
            for (int i = 0; i < SafariConfig.instance.WorldList.Count; i++)
            {
                SafariData data = SafariConfig.instance.WorldList[i];
                if(data != null && data.IsUnlocked() && data.HasAvailablePurchase())
                {
                    unlockedPark = data.Name;
                    break;
                }
            }
        }
        return unlockedPark;
    }
	
	/// <summary>
	/// A missing or locked park yields a new empty list. Otherwise the park's own UnlockNodes list
	/// is returned, not a copy.
	/// </summary>
	public static List<SafariNodeData> GetSafariNodesForPark(string parkName)
	{
        List<SafariNodeData> nodes = new List<SafariNodeData>();
		if (SafariConfig.instance != null && SafariConfig.instance.WorldList != null)
		{
			for (int i = 0; i < SafariConfig.instance.WorldList.Count; i++)
			{
				SafariData data = SafariConfig.instance.WorldList[i];
				if (data != null && data.IsUnlocked() && data.Name == parkName)
				{
                    nodes = data.UnlockNodes;
				}
			}
		}
		return nodes;
	}

    /// <summary>
    /// Returns null for a null stage, a missing exchange list, or an ExchangeId with no match.
    /// </summary>
    public static InventoryExchange GetExchangeForStage(SafariNodeStageData data)
    {
        InventoryExchange exchange = null;
        if(data != null && GameConfig.instance.SafariParkExchanges != null)
        {
            exchange = GameConfig.instance.SafariParkExchanges.FirstOrDefault(f => f.Id == data.ExchangeId);
        }
        return exchange;
    }

    /// <summary>
    /// Tasks are checked first in node and stage order, and the first affordable one wins. The gate
    /// stage is only offered when no task was affordable.
    /// </summary>
    public static SafariNodeStageData GetAffordableTaskStageData()
    {
        SafariNodeStageData affordableTask = null;
        if(CurrentData != null)
        {
            List<SafariNodeData> nodes = GetSafariNodesForPark(CurrentData.Name);
            if(nodes != null)
            {
                bool stageFound = false;
                //Check for tasks first
                foreach(SafariNodeData node in nodes)
                {
                    if(node != null)
                    {
                        for (int i = 0; i < node.Stages.Count; i++)
                        {
                            SafariNodeStageData stage = node.Stages[i];
                            if(stage != null)
                            {
                                if (SafariData.IsStageAvailableToPurchase(node, stage))
                                {
                                    InventoryExchange exchange = GetExchangeForStage(stage);
                                    // The balance must be at least the cost, so a balance of 50
                                    // can pay a cost of 50.
                                    if (exchange != null && PlayerState.GetLeavesBalance() >= exchange.Cost)
                                    {
                                        affordableTask = stage;
                                        stageFound = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    
                    // The inner break only leaves the stage loop; this one also ends the node
                    // loop.
                    if(stageFound)
                    {
                        break;
                    }
                }

                //Check if all tasks are complete, but the exchange gate is still not complete
                if (stageFound == false &&
                    IsGateReadyForUnlock(CurrentData) == true &&
                    CurrentData.GateUnlockStage != null &&
                    PlayerState.IsParkStepComplete(CurrentData.GateUnlockStage.StageId) == false &&
                    PlayerState.MaxLevelCompleted < GameManager.MaxPlayableLevel) //Only play if not already exchanged
                {
                    //check if we can afford it
                    InventoryExchange exchange = GetExchangeForStage(CurrentData.GateUnlockStage);
                    if (exchange != null && PlayerState.GetLeavesBalance() >= exchange.Cost)
                    {
                        affordableTask = CurrentData.GateUnlockStage;
                    }
                }
            }
        }
        return affordableTask;
    }

    /// <summary>
    /// The break only leaves the stage loop, so a later node with an available stage overwrites the
    /// result. The result is null when no stage is available.
    /// </summary>
    public static InventoryExchange GetExchangeForTaskInCurrentPark()
    {
        InventoryExchange exchange = null;
        if (CurrentData != null)
        {
            List<SafariNodeData> nodes = GetSafariNodesForPark(CurrentData.Name);
            if (nodes != null)
            {
                foreach (SafariNodeData node in nodes)
                {
                    if (node != null)
                    {
                        for (int i = 0; i < node.Stages.Count; i++)
                        {
                            SafariNodeStageData stage = node.Stages[i];
                            if (SafariData.IsStageAvailableToPurchase(node, stage))
                            {
                                exchange = GetExchangeForStage(stage);
                                break;
                            }
                        }
                    }
                }
            }
        }
        return exchange;
    }

    /// <summary>
    /// Sums the exchange costs of every incomplete stage plus the gate. Stages 10 and 20 with a
    /// gate of 30 give 60. A locked park has no nodes, so only its gate counts.
    /// </summary>
    public static int GetCostForRemainingParkTasks()
    {
        int costRemaining = 0;
        if (CurrentData != null)
        {
            List<SafariNodeData> nodes = GetSafariNodesForPark(CurrentData.Name);
            if (nodes != null)
            {
                foreach (SafariNodeData node in nodes)
                {
                    if (node != null)
                    {
                        for (int i = 0; i < node.Stages.Count; i++)
                        {
                            SafariNodeStageData stage = node.Stages[i];
                            if (PlayerState.IsParkStepComplete(stage.StageId) == false)
                            {
                                InventoryExchange exchange = GetExchangeForStage(stage);
                                if (exchange != null)
                                {
                                    costRemaining += exchange.Cost;
                                }
                            }
                        }
                    }
                }
            }

            // The gate cost is added whenever a gate stage exists, without checking whether it is
            // complete.
            if (CurrentData.GateUnlockStage != null)
            {
                InventoryExchange exchange = GetExchangeForStage(CurrentData.GateUnlockStage);
                if (exchange != null)
                {
                    costRemaining += exchange.Cost;
                }
            }
        }
        return costRemaining;
    }

    /// <summary>
    /// True only when no task is available, this is not the last playable level, the gate is
    /// incomplete, and the player can pay for it.
    /// </summary>
    public static bool IsGateReadyForUnlock(SafariData park)
    {
        bool isPuzzleComplete = false;
        if(park != null)
        {
            // Task availability is always read from CurrentData, whatever park is passed in.
            InventoryExchange exchange = GetExchangeForTaskInCurrentPark();
            bool isLastParkLevel = GameManager.MaxPlayableLevel == park.LastLevel;
            if (exchange == null && park != null && isLastParkLevel == false &&
                park.GateUnlockStage != null &&
                PlayerState.IsParkStepComplete(park.GateUnlockStage.StageId) == false)
            {
                //check if we can afford it
                exchange = GetExchangeForStage(park.GateUnlockStage);
                if (exchange != null && PlayerState.GetLeavesBalance() >= exchange.Cost)
                {
                    isPuzzleComplete = true;
                }
            }
        }
        return isPuzzleComplete;
    }
    
    /// <summary>
    /// Spawns scenery props as parented to the park in the indicated locations.
    /// </summary>
    private static void LoadNodes()
    {
        // Scenery nodes each take one animal, scene and prop camera slot. Card and booster slots
        // are taken only while those arrays have room, else identity is used. Override-only nodes
        // take an animal slot only.
        if (CurrentData != null && CurrentData.Model != null)
        {
            PRTransform[] animalNodes = GetAnimalNodes(CurrentData.Name);
            PRTransform[] objectNodes = GetObjectNodes(CurrentData.Name);
            PRTransform[] signNodes = GetSignNodes(CurrentData.Name);
            PRTransform[] propCameraNodes = GetPropCameraNodes(CurrentData.Name);
            PRTransform[] cardNodes = GetCardLandingNodes(CurrentData.Name);
            PRTransform[] boosterNodes = GetBoosterNodes(CurrentData.Name);

            // keep track of the current node we on as we spawn out the props
            int currentNode = 0;
            int currentSceneIndex = 0;
            int currentPropCameraIndex = 0;
            int currentCardIndex = 0;
            int currentSignIndex = 0;

            int currentBoosterSignIndex = 0;
            _parkProps = new List<SafariSceneryController>();
            //scenery needs to spawn after main park object
            //using a local variable so this can work with anonymous functions
            if (CurrentData.UnlockNodes != null)
            {
                for (int i = 0; i < CurrentData.UnlockNodes.Count; i++)
                {
                    SafariNodeData currNode = CurrentData.UnlockNodes[i];
                    if (currNode != null && string.IsNullOrEmpty(currNode.SceneryName) == false)
                    {
                        // A scenery node is placed only while every slot array still has room.
                        // Otherwise it is skipped without advancing any counter, so later nodes
                        // reuse the same slots.
                        if (objectNodes != null && currentSceneIndex < objectNodes.Length &&
                        currentSignIndex < signNodes.Length && currentPropCameraIndex < propCameraNodes.Length &&
                        currentNode < animalNodes.Length)
                        {
                            // load the props in the proper node location
                            PRTransform trans = animalNodes[currentNode];

                            // sign animals based on the node index
                            PRTransform transSign = signNodes[currentSignIndex];


                            // prop camera nodes based on the node index
                            PRTransform transPropCamera = propCameraNodes[currentPropCameraIndex];

                            //get the booster sign transform
                            PRTransform transBooster = PRTransform.identity;
                            // The booster and card slots advance only when a slot was actually
                            // used.
                            if (boosterNodes != null && currentBoosterSignIndex < boosterNodes.Length)
                            {
                                transBooster = boosterNodes[currentBoosterSignIndex];
                                currentBoosterSignIndex++;
                            }

                            // card landing nodes based on node index
                            PRTransform transCard = PRTransform.identity;
                            if (cardNodes != null)
                            {
                                if (currentCardIndex < cardNodes.Length)
                                {
                                    transCard = cardNodes[currentCardIndex];
                                    currentCardIndex++;
                                }
                            }

                            //Scene node position based off of non-skippable nodes
                            int sceneIndex = currentSceneIndex;

                            // For example, PrefabName "Park1" and SceneryName "Tree" give
                            // "Park1_Tree" plus the suffix.
                            string s = CurrentData.PrefabName + "_" + currNode.SceneryName + GameConst.WORLD_MAP_SUFFIX_EXT;
                            AssetLoader.Spawn<AssetLoader>(CurrentData.Model, s, (scenObj) =>
                            {
                                // The park may be unloaded before this async callback runs.
                                // UnloadPark nulls CurrentData and _parkProps, and the late object
                                // is then hidden instead of registered.
                                if (scenObj != null && CurrentData != null && _parkProps != null)
                                {
                                    Util.ResetTransformLocal(scenObj);
                                    Util.SetLayerAll(scenObj, LayerMask.NameToLayer("World"));
                                    SafariSceneryController controller = scenObj.AddComponent<SafariSceneryController>();
                                    if (controller != null && _parkProps != null)
                                    {
                                        UpdateTerrainController(controller, sceneIndex);
                                        controller.Init(currNode, trans, transSign, transPropCamera, transCard, transBooster, CurrentData);
                                        // A prop enters _parkProps only when its spawn callback
                                        // runs. Until then CheckLoadComplete cannot see it, so
                                        // completion of unspawned props rests on
                                        // AssetManager.IsBusy.
                                        _parkProps.Add(controller);
                                    }
                                }
                                else if (scenObj != null)
                                {
                                    // however if we failed to spawn the prop we need to make sure its hidden
                                    scenObj.SetActive(false);
                                }
                            });

                            //update indexes
                            currentSceneIndex++;
                            currentNode++;
                            currentPropCameraIndex++;

                            // The sign slot advances only for nodes without an AnimalOverride, so
                            // such a node leaves its sign slot for the next node.
                            if (string.IsNullOrEmpty(currNode.AnimalOverride))
                            {
                                currentSignIndex++;
                            }
                        }
                    }
                    else if (currNode != null && string.IsNullOrEmpty(currNode.AnimalOverride) == false &&
                             animalNodes != null && currentNode < animalNodes.Length)
                    {
                        PRTransform trans = animalNodes[currentNode];

                        AssetLoader.Spawn<AssetLoader>(CurrentData.Model, AnimalConfig.instance.GetAnimal(currNode.AnimalOverride).PrefabName, (animObj) =>
                        {
                            if (animObj != null && CurrentData != null && currNode != null)
                            {
                                // this is directly on the park not in a node
                                animObj.transform.position = trans.pos + CurrentData.ParkOffset;
                                animObj.transform.rotation = trans.rot;
                                Util.SetLayerAll(animObj, LayerMask.NameToLayer("World"));

                                //Initialize the animal
                                AnimalController controller = animObj.GetComponent<AnimalController>();
                                if (controller != null)
                                {
                                    controller.Init(currNode.AnimalOverride, false);
                                }

                                //If water, add splash effect
                                if (currNode.Type == SafariNodeData.SafariNodeEnvironmentType.Water)
                                {
                                    EffectController waterPlane = ParticleManager.instance.CreateEffect(ParticleManager.instance.SafariParkRipplesEffect);
                                    if (waterPlane != null)
                                    {
                                        waterPlane.transform.SetParent(animObj.transform);
                                        waterPlane.transform.localPosition = Vector3.zero;
                                    }

                                }
                            }
                        });

                        //update indexes
                        currentNode++;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Update the parkTerrainpoint component
    /// </summary>
    /// <param name="scenery"></param>
    /// <param name="sceneryIndex"></param>
    private static void UpdateTerrainController(SafariSceneryController scenery, int sceneryIndex)
    {
        if(CurrentData != null && CurrentData.Model != null)
        {
            TerrainController terrain = CurrentData.Model.GetComponent<TerrainController>();
            if(terrain != null)
            {
                TerrainPointController terrainPoint = scenery.GetComponentInChildren<TerrainPointController>();
                if (terrainPoint != null)
                {
                    terrain.AssignPoint(terrainPoint, sceneryIndex);
                }
            }
        }
    }

    /// <summary>
    /// Play a terrain ending animation for the park
    /// </summary>
    public static void PlayTerrainEndingAnimation()
    {
        if (CurrentData != null && CurrentData.Model != null)
        {
            TerrainController terrain = CurrentData.Model.GetComponent<TerrainController>();
            if (terrain != null)
            {
                terrain.PlayEndingAnimation();
            }
        }
    }

    /// <summary>
    /// Load nodes for the objects unlocked in the park
    /// </summary>
    /// <param name="parkName"></param>
    /// <returns></returns>
    public static PRTransform[] GetObjectNodes(string parkName)
    {
        PRTransform[] transforms = null;

        if (_parkInfo != null)
        {
            // string.Equals is ordinal and case-sensitive, and the first matching park wins. The
            // same rule applies to every lookup below.
            for (int i = 0; i < _parkInfo.Parks.Length; ++i)
                if (_parkInfo.Parks[i].Name.Equals(parkName))
                {
                    transforms = _parkInfo.Parks[i].ObjectNodes;
                    break;
                }
        }

        return transforms;
    }

    public static PRTransform GetCameraStart(string parkName)
    {
        // Returned unchanged when the park info is not loaded or the name is not found.
        PRTransform ret = PRTransform.identity;

        if (_parkInfo != null)
        {
            for (int i = 0; i < _parkInfo.Parks.Length; ++i)
                if (_parkInfo.Parks[i].Name.Equals(parkName))
                {
                    ret = _parkInfo.Parks[i].CameraStart;
                    break;
                }
        }

        return ret;
    }

    public static PRTransform GetGateStart(string parkName)
    {
        PRTransform ret = PRTransform.identity;

        if (_parkInfo != null)
        {
            for (int i = 0; i < _parkInfo.Parks.Length; ++i)
            {
                if (_parkInfo.Parks[i].Name.Equals(parkName))
                {
                    ret = _parkInfo.Parks[i].GateStart;
                    break;
                }
            }
        }

        return ret;
    }

    /// <summary>
    /// Load nodes for the signs in the park
    /// </summary>
    /// <param name="parkName"></param>
    /// <returns></returns>
    public static PRTransform[] GetSignNodes(string parkName)
    {
        PRTransform[] ret = null;

        if (_parkInfo != null)
        {
            for (int i = 0; i < _parkInfo.Parks.Length; ++i)
                if (_parkInfo.Parks[i].Name.Equals(parkName))
                {
                    ret = _parkInfo.Parks[i].SignNodes;
                    break;
                }
        }

        return ret;
    }

    /// <summary>
    /// Load nodes for the booster signs in the park
    /// </summary>
    public static PRTransform[] GetBoosterNodes(string parkName)
    {
        PRTransform[] ret = null;

        if (_parkInfo != null)
        {
            for (int i = 0; i < _parkInfo.Parks.Length; ++i)
            {
                if (_parkInfo.Parks[i].Name.Equals(parkName))
                {
                    ret = _parkInfo.Parks[i].BoosterSignNodes;
                    break;
                }
            }
        }

        return ret;
    }

    /// <summary>
    /// Load nodes for the card landing positions in the park
    /// </summary>
    /// <param name="parkName"></param>
    /// <returns></returns>
    public static PRTransform[] GetCardLandingNodes(string parkName)
    {
        PRTransform[] ret = null;

        if (_parkInfo != null)
        {
            for (int i = 0; i < _parkInfo.Parks.Length; ++i)
                if (_parkInfo.Parks[i].Name.Equals(parkName))
                {
                    ret = _parkInfo.Parks[i].CardLandingNodes;
                    break;
                }
        }

        return ret;
    }

    /// <summary>
    /// Load nodes for the prop cameras in the park
    /// </summary>
    /// <param name="parkName"></param>
    /// <returns></returns>
    public static PRTransform[] GetPropCameraNodes(string parkName)
    {
        PRTransform[] ret = null;

        if (_parkInfo != null)
        {
            for (int i = 0; i < _parkInfo.Parks.Length; ++i)
                if (_parkInfo.Parks[i].Name.Equals(parkName))
                {
                    ret = _parkInfo.Parks[i].PropCameraNodes;
                    break;
                }
        }

        return ret;
    }

    /// <summary>
    /// Load nodes for the animals in the park
    /// </summary>
    /// <param name="parkName"></param>
    /// <returns></returns>
    public static PRTransform[] GetAnimalNodes(string parkName)
    {
        PRTransform[] ret = null;

        if (_parkInfo != null)
        {
            for (int i = 0; i < _parkInfo.Parks.Length; ++i)
                if (_parkInfo.Parks[i].Name.Equals(parkName))
                {
                    ret = _parkInfo.Parks[i].AnimalNodes;
                    break;
                }
        }

        return ret;
    }

    /// <summary>
    /// Scenes for dialog elements in the park
    /// </summary>
    /// <param name="parkName"></param>
    /// <returns></returns>
    public static DialogScene[] GetDialogScenes(string parkName)
    {
        DialogScene[] ret = null;

        if (_parkInfo != null)
        {
            for (int i = 0; i < _parkInfo.Parks.Length; ++i)
                if (_parkInfo.Parks[i].Name.Equals(parkName))
                {
                    ret = _parkInfo.Parks[i].DialogScenes;
                    break;
                }
        }

        return ret;
    }

    public static PRTransform GetCameraNode(string parkName)
    {
        PRTransform ret = PRTransform.identity;

        if (_parkInfo != null)
        {
            for (int i = 0; i < _parkInfo.Parks.Length; ++i)
                if (_parkInfo.Parks[i].Name.Equals(parkName))
                {
                    ret = _parkInfo.Parks[i].CameraNode;
                    break;
                }
        }

        return ret;
    }

    public static PRTransform GetChestNode(string parkName)
    {
        PRTransform ret = PRTransform.identity;

        if (_parkInfo != null)
        {
            for (int i = 0; i < _parkInfo.Parks.Length; ++i)
                if (_parkInfo.Parks[i].Name.Equals(parkName))
                {
                    ret = _parkInfo.Parks[i].ChestNode;
                    break;
                }
        }
        return ret;
    }

    /// <summary>
    /// Unload the current park.
    /// </summary>
    public static void UnloadPark(SafariParkLoadType type = SafariParkLoadType.SAFARI_PARK)
    {
        // Does nothing when no park is loaded. The type argument is not read, so both load types
        // unload alike.
        if (CurrentData != null)
        {
            SoundManager.StopSFX(CurrentData.AmbientSFX);

            AssetLoader.Despawn(LoaderObject, CurrentData.ModelUID);
            CurrentData = null;
            // Clearing the list makes pending scenery spawn callbacks hide their objects.
            _parkProps = null;
        }
    }

    /// <summary>
    /// Spawns subobjects from the list into the target prefab.
    /// </summary>
    public static void LoadSubObjectsFromList(GameObject loader, string prefabName, string[] subObjectNames, SafariManager.SpawnCB cb)
    {
        List<SafariSubObjectController> returnObjs = new List<SafariSubObjectController>();
        // With invalid arguments nothing is spawned and cb is never called.
        if (loader != null && subObjectNames != null && string.IsNullOrEmpty(prefabName) == false)
        {
            int failedCounter = 0;
            int toLoadCounter = subObjectNames.Count(n => string.IsNullOrEmpty(n) == false);
            for (int i = 0; i < subObjectNames.Length; i++)
            {
                string subObj = subObjectNames[i];
                if (string.IsNullOrEmpty(subObj) == false)
                {
                    string s = prefabName + "_" + subObj + GameConst.WORLD_MAP_SUFFIX_EXT;
                    AssetLoader.Spawn<AssetLoader>(loader, s, (subObjSpawn) =>
                    {
                        if (subObjSpawn != null)
                        {
                            // The prop is already parented, so it will automatically be attached to the world at this point, attaching to the proper node.
                            // We also need to move it accordingly.
                            Util.ResetTransformLocal(subObjSpawn);
                            Util.SetLayerAll(subObjSpawn, LayerMask.NameToLayer("World"));
                            SafariSubObjectController controller = subObjSpawn.AddComponent<SafariSubObjectController>();
                            returnObjs.Add(controller);
                        }
                        else
                        {
                            failedCounter++;
                        }

                        //If all are loaded run call back
                        if (returnObjs.Count == toLoadCounter - failedCounter && cb != null)
                        {
                            cb.Invoke(returnObjs);
                        }

                    });
                }
            }

            // With no name to load no spawn answers, so the callback runs here.
            if (toLoadCounter == 0 && cb != null)
            {
                cb.Invoke(returnObjs);
            }
        }
    }
}
