/*
 * Builds and tears down a world map from a JSON track table and per-world config. LoadWorld chains
 * each track's end transform from the park offset to place every track, then derives level, camera
 * and spline nodes in world space. It spawns track prefabs asynchronously through a shared loader
 * object, and each loaded track in turn spawns its level nodes, world gate and extra prefabs. All
 * state is static and shared: Init must run first (LoadWorld calls it if needed), and a new world
 * loads only after ShutdownWorld has reset WorldIndex to -1. Progression-event chests are placed
 * on spawned level nodes, kept one per tier, and refreshed whenever nodes load or settings change.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml.Linq;

public static class TrackManager
{
    /// <summary>
    /// -1 means no world is loaded; LoadWorld only builds a world while it is -1, and ShutdownWorld
    /// sets it back.
    /// </summary>
    public static int WorldIndex { get; private set; }
    /// <summary>
    /// Global level numbers for the loaded world; every level array below is indexed by level
    /// number minus FirstLevel.
    /// </summary>
    public static int FirstLevel { get; private set; }
    /// <summary>
    /// Starts as the world config's value, then LoadWorld overwrites it with FirstLevel +
    /// LevelNodes.Length - 1.
    /// </summary>
    public static int LastLevel { get; private set; }

    //world gate
    public static GameObject WorldGate;

    //motion blur
    public static Texture2D MotionBlurGradientTexture;

    /// <summary>
    /// The loader objects are created only if absent, so calling Init again keeps them. The node
    /// pool is replaced and the node and track maps are emptied. Sets _initialized before anything
    /// else so LoadWorld does not call Init a second time.
    /// </summary>
    public static void Init()
    {
        SafariManager.Init();
        _initialized = true;
        // Parses the track table once; later calls reuse the cached result until Shutdown clears
        // it.
        LoadFromJson();

        if (LoaderObject == null)
        {
            // Tracks, extras, task icons and chests are all spawned and despawned through this
            // object's TrackLoader.
            LoaderObject = new GameObject();
            LoaderObject.name = "TrackLoader";
            LoaderObject.AddComponent<TrackLoader>();
        }

        if (LoaderWorldGate == null)
        {
            // World gates use their own loader, so the DespawnAll in ShutdownWorld does not
            // release them; Shutdown and DespawnGate do.
            LoaderWorldGate = new GameObject();
            LoaderWorldGate.name = "WorldGateLoader";
            LoaderWorldGate.AddComponent<AssetLoader>();
        }

        // The pool starts empty and hands out the level node objects spawned by LoadLevelNodes.
        LevelNodePool = new PrefabPoolManager(initialSize: 0, cullSize: 120);
        MapNodes.Clear();
        Tracks.Clear();

        WorldIndex = -1;
        FirstLevel = -1;
        LastLevel = -1;

        // Chest placement is recomputed through onProgressionEvent whenever settings change.
        WorldEventManager.RegisterForEvent(WorldEventType.SETTINGS_CHANGED, onProgressionEvent);
    }

    /// <summary>
    /// Reads the "TrackInfo" TextAsset from Resources only when nothing is cached. The asset is
    /// unloaded right after parsing because only its text is needed.
    /// </summary>
    public static void LoadFromJson()
    {
        if (_trackInfo == null)
        {
            TextAsset textAsset = Resources.Load("TrackInfo") as TextAsset;
            if (textAsset != null)
            {
                _trackInfo = JsonUtility.FromJson<TrackInfo>(textAsset.text);
                Resources.UnloadAsset(textAsset);
            }
        }

        // Fails when the resource is missing, so later lookups on _trackInfo need not check for
        // null during a load.
        Assert.That(_trackInfo != null, "No TrackInfo is found.");
    }

    /// <summary>
    /// ShutdownWorld runs first because it despawns chests and track assets through LoaderObject,
    /// which is destroyed just below.
    /// </summary>
    public static void Shutdown()
    {
        ShutdownWorld();

        //delete static loader objects
        if (LoaderWorldGate != null && LoaderWorldGate.GetComponent<AssetLoader>() != null)
        {
            LoaderWorldGate.GetComponent<AssetLoader>().DespawnAll();
            GameObject.Destroy(LoaderWorldGate);
            LoaderWorldGate = null;
        }
        if (LoaderObject != null)
        {
            GameObject.Destroy(LoaderObject);
            LoaderObject = null;
        }

        SkyClouds = null;
        IconList = null;
        LevelNodePool = null;
        // With the table and flag cleared, the next LoadWorld runs Init again and re-reads the
        // JSON.
        _trackInfo = null;
        _initialized = false;
    }

    /// <summary>
    /// Releases everything belonging to the current world but keeps the loader objects and the pool
    /// alive for the next LoadWorld.
    /// </summary>
    public static void ShutdownWorld()
    {
        if (LevelNodePool != null)
        {
            LevelNodePool.Clear();
        }

        // Destroys the model of each TrackData held in Tracks and clears its reference, so the
        // config object does not keep a destroyed object.
        foreach (KeyValuePair<string, TrackData> d in Tracks)
        {
            TrackData trackData = d.Value;
            if (trackData != null && trackData.Model != null)
            {
                GameObject.Destroy(trackData.Model);
                trackData.Model = null;
            }
        }

        MapNodes.Clear();
        Tracks.Clear();
        TrackNodes = null;
        LevelNodes = null;
        LevelCameraNodes = null;
        SplineNodes = null;
        LevelTPosition = null;

        // Resetting WorldIndex is what lets LoadWorld accept a new world index.
        WorldIndex = -1;
        FirstLevel = -1;
        LastLevel = -1;

        destroyChests();

        //delete query assets
        if (LoaderObject != null && LoaderObject.GetComponent<TrackLoader>() != null)
        {
            LoaderObject.GetComponent<TrackLoader>().DespawnAll();
        }

        //delete special level objects
        if (ComingSoonObject != null)
        {
            GameObject.Destroy(ComingSoonObject);
            ComingSoonObject = null;
        }

        if (CurrentLightRig != null)
        {
            GameObject.Destroy(CurrentLightRig);
            CurrentLightRig = null;
        }

        SafariManager.UnloadPark(SafariParkLoadType.SAFARI_PARK);
    }

    public static GameObject GetLoaderObject()
    {
        return LoaderObject;
    }

    const float LoadDistance = 50f; //distance to begin load
    const float UnloadDistance = 70f; //distance to begin unload

    /// <summary>
    /// Returns true only when the track layout was built. It returns false if a world is already
    /// loaded, the index is out of range, the world data is null, or no track with levels is found.
    /// WorldIndex is set as soon as the index passes its range check, so after a failed build,
    /// later calls also return false until ShutdownWorld runs.
    /// </summary>
    public static bool LoadWorld(int index)
    {
        bool result = false;

        if (!_initialized)
        {
            Init();
        }

        if (WorldIndex == -1)
        {
            if (SafariConfig.instance.WorldList != null && SafariConfig.instance.WorldList.Count > index)
            {
                WorldIndex = index;

                // lastIndex holds the highest track index added so far, so indices ends up holding
                // distinct track indices in ascending order.
                int lastIndex = -1;
                int longestLevel = 0;
                List<int> indices = new List<int>();
                SafariData worldData = SafariConfig.instance.WorldList[index];
                if (worldData != null)
                {
                    FirstLevel = worldData.FirstLevel;
                    LastLevel = worldData.LastLevel;
                    RenderSettings.fogColor = worldData.FogColor;
                    RenderSettings.fogStartDistance = (float)worldData.FogStart;
                    RenderSettings.fogEndDistance = (float)worldData.FogEnd;
                    if (ParkController.instance != null)
                    {
                        ParkController.instance.LoadPark(worldData.Name, true);
                    }
                    if (PlayerManager.LocalPlayer != null)
                    {
                        // Safari Puzzle: check whether the animal is from the current park
                        PlayerManager.LocalPlayer.IsAnimalFromCurrentPark = false;
                    }

                    //get all indices for this world
                    for (int i = worldData.FirstLevel; i <= worldData.LastLevel; i++)
                    {
                        // LevelToTrack maps a level to its track. Consecutive levels on the same
                        // track add that track only once. For example, levels mapping to
                        // 2,2,2,3,3,4 give indices [2,3,4]; any index not above the last one added
                        // is skipped.
                        if (i < _trackInfo.LevelToTrack.Length && _trackInfo.LevelToTrack[i] > lastIndex)
                        {
                            lastIndex = _trackInfo.LevelToTrack[i];
                            indices.Add(lastIndex); //create a list of the track to load
                            if (TrackConfig.instance.TrackList.Count > lastIndex)
                            {
                                // longestLevel is the highest LastLevel among those tracks and may
                                // go past the world's own LastLevel; it sizes the level arrays.
                                longestLevel = Mathf.Max(longestLevel, TrackConfig.instance.TrackList[lastIndex].LastLevel);
                            }
                        }
                    }

                    if (worldData.MotionBlurGradient != null)
                    {
                        MotionBlurGradientTexture = worldData.MotionBlurGradient;
                    }

                    if (worldData.LightRigPrefab != null)
                    {
                        CurrentLightRig = GameObject.Instantiate(worldData.LightRigPrefab);
                    }

                    if (LightingManager.instance != null)
                    {
                        LightingManager.instance.SetEnvironmentAmbientColor(worldData.EnvironmentAmbientColor);
                        LightingManager.instance.SetCharacterAmbientColor(worldData.CharacterAmbientColor);
                    }

                    if (worldData.SkyBoxMaterial != null)
                    {
                        RenderSettings.skybox = worldData.SkyBoxMaterial;
                    }

                    // Depends on WorldIndex, which is already set above.
                    UpdateSkyClouds();

                    SoundManager.PlaySFX(worldData.AmbientSFX);
                }

                //construct all the tracks
                if (longestLevel > 0 && indices.Count > 0)
                {
                    int trackCount = indices.Count;
                    TrackNodes = new PRTransform[trackCount];
                    // Track 0 starts at the park offset; each following track starts where the
                    // previous one's TrackEnd transform, composed onto its start, leaves off.
                    PRTransform currentTrack = PRTransform.identity;
                    {   //set proper offset for the world
                        currentTrack.pos = worldData.ParkOffset;
                    }
                    for (int i = 0; i < trackCount; ++i)
                    {
                        //track 0 will be at 0
                        TrackNodes[i] = currentTrack;
                        currentTrack = currentTrack * _trackInfo.Tracks[indices[i]].TrackEnd;
                    }

                    //level nodes
                    int levelSize = (longestLevel + 1) - FirstLevel;
                    // iter runs across all tracks, so level nodes are numbered in track order.
                    // Nodes past levelSize are dropped, and unfilled slots keep default
                    // transforms.
                    int iter = 0;
                    LevelNodes = new PRTransform[levelSize];
                    for (int i = 0; i < trackCount; ++i)
                    {
                        TrackNodeData d = _trackInfo.Tracks[indices[i]];
                        for (int j = 0; j < d.LevelNodes.Length; ++j)
                        {
                            // Each node is stored in track space and is composed with its track's
                            // start transform to give a world-space placement.
                            if (iter < levelSize)
                                LevelNodes[iter++] = d.LevelNodes[j] * TrackNodes[i];
                        }
                    }
                    
                    //camera nodes
                    iter = 0;
                    // A separate counter fills the camera nodes the same way, so camera i lines up
                    // with level node i as long as each track lists as many cameras as level
                    // nodes.
                    LevelCameraNodes = new PRTransform[levelSize];
                    for (int i = 0; i < trackCount; ++i)
                    {
                        TrackNodeData d = _trackInfo.Tracks[indices[i]];
                        for (int j = 0; j < d.LevelNodeCameras.Length; ++j)
                        {
                            if (iter < levelSize)
                                LevelCameraNodes[iter++] = d.LevelNodeCameras[j] * TrackNodes[i];
                        }
                    }

                    //spline nodes
                    List<PRTransform> splineNodes = new List<PRTransform>();
                    // The spline is built only when the first track has spline nodes; otherwise an
                    // error is logged and SplineNodes keeps its previous value.
                    if (indices.Count > 0 && _trackInfo.Tracks[indices[0]].SplineNodes.Length > 0)
                    {
                        int numSplines = 0;
                        // The first spline node is placed by adding the park offset to its
                        // position, not by composing it with TrackNodes[0].
                        PRTransform lastNode = _trackInfo.Tracks[indices[0]].SplineNodes[0];
                        lastNode.pos += worldData.ParkOffset;

                        //start from the camera's pos
                        PRTransform camStart = SafariManager.GetCameraStart(worldData.Name);

                        //create nodes from camera's pos to first spline node
                        for (float t = 0; t < 1.0f; t += 0.1f)
                        {
                            PRTransform p;
                            p.pos = Vector3.Lerp(camStart.pos, lastNode.pos, t);
                            p.rot = Quaternion.Slerp(camStart.rot, lastNode.rot, t);

                            splineNodes.Add(p);
                            numSplines++;
                        }

                        // Appends every track's spline nodes in world space after the lead-in.
                        for (int i = 0; i < trackCount; ++i)
                        {
                            TrackNodeData d = _trackInfo.Tracks[indices[i]];
                            for (int j = 0; j < d.SplineNodes.Length; ++j)
                            {
                                PRTransform node = d.SplineNodes[j] * TrackNodes[i];
                                splineNodes.Add(node);
                            }
                        }
                        SplineNodes = splineNodes.ToArray();
                    }
                    else
                    {
                        if (indices.Count == 0)
                        {
                            Log.Error(typeof(TrackManager), "Error: No tracks found to load.");
                        }
                        else
                        {
                            Log.Error(typeof(TrackManager), "Error: Missing spline nodes.");
                        }
                    }

                    //T positions
                    LevelTPosition = new float[levelSize];
                    {
                        // Computes each level node's parameter along the spline; GetLevelT serves
                        // these values by level number.
                        SplineController s = new SplineController(SplineNodes);
                        LevelTPosition = s.GenTPositions(LevelNodes).ToArray();
                    }

                    //update to the real last level
                    if (LevelNodes.Length > 0)
                    {
                        // Because LevelNodes has levelSize entries, this gives longestLevel: in
                        // the example above, 10 + 20 - 1 = 29.
                        LastLevel = FirstLevel + LevelNodes.Length - 1;
                    }

                    for (int i = 0; i < trackCount; ++i)
                    {
                        // With PlayFromParkOnly set, no track prefab is spawned. InitTrack is what
                        // spawns level nodes here, so this path then spawns no level node objects.
                        if (!GameConfig.instance.Board.PlayFromParkOnly)
                        {
                            // indices[i] is the global track index into the config; i is the local
                            // slot in TrackNodes.
                            TrackData data = TrackConfig.instance.TrackList[indices[i]];
                            LoadTrack(i, data, worldData);
                        }  
                    }

                    // The icon list arrives asynchronously, so GetTaskIcon returns null until this
                    // callback has run.
                    AssetLoader.Spawn<TrackLoader>(LoaderObject, worldData.IconsPrefabName + ".prefab", (iconsObj) =>
                    {
                        if (iconsObj != null)
                        {
                            IconList = iconsObj.GetComponent<TaskIconList>();
                        }

                        if (iconsObj == null || IconList == null)
                        {
                            Log.Error(typeof(TrackManager), "Task icon prefab " + worldData.IconsPrefabName + " not found.");
                        }
                    });

                    //coming soon marker
                    if (FirstLevel <= GameManager.MaxPlayableLevel && GameManager.MaxPlayableLevel <= LastLevel)
                    {
                        ComingSoonObject = GameObject.Instantiate(GameResourceManager.instance.ComingSoonPrefab) as GameObject;
                        if (ComingSoonObject != null && LevelNodes != null)
                        {
                            // Converts the level to a node index. For example, MaxPlayableLevel 25
                            // with FirstLevel 10 gives node 15. The clamp keeps the index within
                            // the node array.
                            int index2 = Mathf.Clamp(GameManager.MaxPlayableLevel - FirstLevel, 0, LevelNodes.Length - 1);
                            if (index2 < LevelNodes.Length)
                            {
                                Vector3 pos = LevelNodes[index2].pos;
                                Quaternion rot = LevelNodes[index2].rot;
                                // The marker is turned 90 degrees about Y from the node's rotation
                                // and shifted 2 units toward -Z from the node.
                                rot *= Quaternion.Euler(0, 90, 0);

                                ComingSoonObject.transform.position = pos - new Vector3(0, 0, 2.0f);
                                ComingSoonObject.transform.rotation = rot;
                            }
                        }
                    }

                    CameraManager.InitDock(0f, 1f);

                    result = true;
                }
            }
            else
            {
                Log.Warning(typeof(TrackManager), "LoadWorld error: invalid world index.");
            }
        }
        return result;
    }

    /// <summary>
    /// The map's tracks and level nodes are laid out when a world loads: LoadWorld spawns every track
    /// at once and keeps none in Tracks, so nothing is loaded or unloaded by the camera's distance.
    /// </summary>
    public static void UpdateTracks()
    {
    }

    /// <summary>
    /// This map has no cloud cover over its nodes: there is nothing to reveal, so the reveal is
    /// done at once.
    /// </summary>
    public static void UpdateCloudReveal(System.Action onComplete)
    {
        onComplete();
    }

    /// <summary>
    /// This map has no cloud cover over its parks: there is nothing to remove.
    /// </summary>
    public static void CullClouds(int worldIndex)
    {
    }

    /// <summary>
    /// Requires a loaded WorldIndex, because it indexes the world list with it. The clouds are
    /// spawned asynchronously, and camera, height and scale are applied only if a camera exists
    /// when the prefab arrives.
    /// </summary>
    public static void UpdateSkyClouds()
    {
        var worldData = SafariConfig.instance.WorldList[TrackManager.WorldIndex];
        string path = worldData.SkyCloudsPrefabName;
        string prefab = path + ".prefab";

        AssetLoader.Spawn<AssetLoader>(LoaderObject, prefab, (cloudObj)=>{
            if (cloudObj != null)
            {
                SkyClouds = cloudObj.GetComponent<SkyClouds>();
                if(SkyClouds != null && CameraManager.GetCamera() != null)
                {
                    SkyClouds.CurrentCamera = CameraManager.GetCamera();
                    SkyClouds.CloudsHeight = GameConfig.instance.Environment.CloudsHeight;
                    SkyClouds.SetCloudsScale(GameConfig.instance.Environment.CloudsScale);
                }
            }

        });
    }

    /// <summary>
    /// Returns a gate object to the gate loader; nothing happens if that loader or its component is
    /// gone.
    /// </summary>
    public static void DespawnGate(GameObject obj)
    {
        if (LoaderWorldGate != null && LoaderWorldGate.GetComponent<AssetLoader>()!=null)
        {
            LoaderWorldGate.GetComponent<AssetLoader>().Despawn(obj);
        }
    }

    /// <summary>
    /// Spawns the gate named by the track through LoaderWorldGate. Once it loads, the gate is moved
    /// to the Gate layer, parented to the track, and placed at that track's WorldEndGate in local
    /// space. The shared WorldGate field holds the most recently loaded gate.
    /// </summary>
    static void LoadWorldGate(GameObject parentObj, TrackData data, SafariData worldData)
    {
        if (data != null && !string.IsNullOrEmpty(data.GateName))
        {
            string prefab = data.GateName + ".prefab";

            AssetLoader.Spawn<AssetLoader>(LoaderWorldGate
                              , prefab
                              , (trackObj) =>
                                  {
                                      if (trackObj != null)
                                      {
                                          Util.SetLayerAll(trackObj, LayerMask.NameToLayer("Gate"));
                                          WorldGate = trackObj;
                                          WorldGate.name = "WorldGate";

                                          if (WorldGate != null)
                                          {
                                              WorldGate worldGate = WorldGate.GetComponent<WorldGate>();
                                              if (worldGate != null)
                                              {
                                                  // The gate leads to the world after the current one.
                                                  // When there is none, the gate is still placed but
                                                  // neither Init nor InitLock runs on it.
                                                  int nextWorldIndex = SafariManager.GetCurrentWorldIndex() + 1;
                                                  SafariData nextWorldData = SafariConfig.GetSafariDataByIndex(nextWorldIndex);

                                                  if (nextWorldData != null)
                                                  {
                                                      worldGate.Init("Gate", nextWorldData); // same as the track name
                                                      worldGate.InitLock(); // initialize the lock of the world gate
                                                  }
                                              }

                                              if (parentObj != null)
                                              {
                                                  WorldGate.transform.SetParent(parentObj.transform);
                                              }

                                              // The track entry comes from the table through the
                                              // track's FirstLevel, so the gate uses that track's
                                              // end-gate transform.
                                              TrackNodeData track = GetTrack(data.FirstLevel);
                                              if (track != null)
                                              {
                                                  PRTransform t = track.WorldEndGate;
                                                  WorldGate.transform.localPosition = t.pos;
                                                  WorldGate.transform.localRotation = t.rot;
                                              }
                                          }
                                      }
                                      //NOTE: track will remain empty for a while if fails to load new scene.
                                  });
        }
    }

    public static GameObject GetWorldGate()
    {
        return WorldGate;
    }

    /// <summary>
    /// The callback captures localIndex and reads TrackNodes only when the prefab arrives. On
    /// success, InitTrack places the track and spawns its nodes before the gate and extras are
    /// parented to it.
    /// </summary>
    static void LoadTrack(int localIndex, TrackData data, SafariData worldData)
    {
        if (data != null && !string.IsNullOrEmpty(data.TrackName))
        {
            string name = FullTrackName(data.TrackName);
            AssetLoader.Spawn<TrackLoader>(LoaderObject
                                , name
                                , (trackObj) =>
                                    {
                                        if (trackObj != null)
                                        {
                                            InitTrack(data, trackObj, TrackNodes[localIndex]);
                                            LoadWorldGate(trackObj, data, worldData);
                                            LoadTrackAmbientEffectPrefab(trackObj, data);
                                            LoadAnimatedObjectsPrefab(trackObj, data);
                                        }
                                        else
                                        {
                                            Log.Error(typeof(TrackManager), "Track " + name + " failed to load. Loading placeholder.");
                                        }
                                    });
        }
    }

    /// <summary>
    /// The prefab name is AnimatedObjectsName plus WORLD_MAP_EXT; tracks without that name get
    /// nothing.
    /// </summary>
    static void LoadAnimatedObjectsPrefab(GameObject trackObj, TrackData trackData)
    {
        if (trackData != null && !string.IsNullOrEmpty(trackData.AnimatedObjectsName))
        {
            string prefabName = trackData.AnimatedObjectsName + GameConst.WORLD_MAP_EXT;
            LoadAdditionalPrefab(trackObj, prefabName);
        }
    }

    /// <summary>
    /// The prefab name is EffectsName plus WORLD_MAP_EXT; tracks without that name get nothing.
    /// </summary>
    static void LoadTrackAmbientEffectPrefab(GameObject trackObj, TrackData trackData)
    {
        if (trackData != null && !string.IsNullOrEmpty(trackData.EffectsName))
        {
            string prefabName = trackData.EffectsName + GameConst.WORLD_MAP_EXT;
            LoadAdditionalPrefab(trackObj, prefabName);
        }
    }

    /// <summary>
    /// The loaded prefab is put on the World layer and parented at the track's local origin, so it
    /// follows the track's placement; a failed load is only logged.
    /// </summary>
    static void LoadAdditionalPrefab(GameObject parent, string prefabName)
    {
        AssetLoader.Spawn<TrackLoader>(LoaderObject, prefabName, (animated) =>
        {
            if (animated != null)
            {
                Util.SetLayerAll(animated, LayerMask.NameToLayer("World"));

                if (parent != null)
                {
                    animated.transform.SetParent(parent.transform);
                    animated.transform.localPosition = Vector3.zero;
                }
            }
            else
            {
                Log.Error(typeof(TrackManager), "Failed to load " + prefabName + ".");
            }

        });
    }

    /// <summary>
    /// Does nothing until the gate's asynchronous load has finished and set WorldGate.
    /// </summary>
    public static void PlayGateLockPulseAnimation()
    {
        if(WorldGate != null)
        {
            WorldGate worldGate = WorldGate.GetComponent<WorldGate>();
            if(worldGate != null)
            {
                worldGate.PulseLock();
            }
        }
    }


    /// <summary>
    /// Names already ending in ".prefab" are returned unchanged. Any other name gets
    /// WORLD_MAP_SUFFIX_EXT appended: "Track01" becomes "Track01" followed by that suffix.
    /// LoadTrack only calls this with a non-empty name.
    /// </summary>
    public static string FullTrackName(string trackName)
    {
        string str = trackName;
        if(!str.EndsWith(".prefab"))
        {
            str += GameConst.WORLD_MAP_SUFFIX_EXT;
        }
        return str;
    }

    /// <summary>
    /// Places the track at its computed start, adds a TrackController if the prefab lacks one, and
    /// stores the controller and model on the config's TrackData. It then spawns level nodes for
    /// the track's levels, capped at the world's LastLevel. For example, a track covering 20–35
    /// with LastLevel 29 spawns 20 through 29.
    /// </summary>
    static void InitTrack(TrackData data, GameObject trackObj, PRTransform trans)
    {
        if (data != null && trackObj != null)
        {
            trackObj.transform.position = trans.pos;
            trackObj.transform.rotation = trans.rot;

            //get safe reference to track controller
            TrackController control = trackObj.GetComponent<TrackController>();
            if (control == null)
            {
                control = trackObj.AddComponent<TrackController>();
            }

            if (control != null)
            {
                control.Init(data);
            }

            data.Controller = control;
            data.Model = trackObj;

            LoadLevelNodes(data.FirstLevel, Mathf.Min(data.LastLevel, LastLevel));
        }
    }

    /// <summary>
    /// Returns identity when no table is loaded. Out-of-range indices are clamped, so any index
    /// past the end returns the last track's start.
    /// </summary>
    public static PRTransform GetTrackPosition(int index)
    {
        PRTransform trans = PRTransform.identity;
        if (_trackInfo != null && TrackNodes.Length > 0)
        {
            index = Mathf.Clamp(index, 0, TrackNodes.Length - 1);
            trans = TrackNodes[index];
        }        
        return trans;
    }

    /// <summary>
    /// Takes the midpoint between this track's start and the next one's, flattened to y = 0. For
    /// the last track both lookups clamp to the same node, so the center is its start.
    /// </summary>
    static Vector3 GetTrackCenter(int index)
    {
        PRTransform start = GetTrackPosition(index);
        PRTransform end = GetTrackPosition(index + 1);
        Vector3 center = (start.pos + end.pos) * 0.5f;
        center.y = 0f;
        return center;
    }

    /// <summary>
    /// Compares only absolute Z values. The track spans its center ± length/2, and the camera
    /// window runs from |camZ| + zBuffer to that plus the far clip. The result is the gap between
    /// the two, or 0 when they overlap. For example, a track centered at 100 with length 20 spans
    /// 90–110; a window of 0–60 gives 30.
    /// </summary>
    static float DistanceFromTrack(Vector3 center, float length, Vector3 camPos)
    {
        float distance = 0f;
        float z = Mathf.Abs(camPos.z);
        float trackZ = Mathf.Abs(center.z);
        float trackEnd = trackZ + length / 2f;
        float trackStart = trackZ - length / 2f;
        float zBuffer = camPos.y * Mathf.Sin(60f);

        float camBoundsFar = z + CameraManager.GetFarClip() + zBuffer;
        float camBoundsClose = z + zBuffer;
        if (trackStart > camBoundsFar)
        {
            distance = trackStart - camBoundsFar;
        }
        else if (trackEnd < camBoundsClose)
        {
            distance = camBoundsClose - trackEnd;
        }

        return distance;
    }

    public static PRTransform[] GetSplineNodes()
    {
        return SplineNodes;
    }

    public static PRTransform[] GetLevelNodes()
    {
        return LevelNodes;
    }

    /// <summary>
    /// Clamps the level to 0..MaxLevel before the LevelToTrack lookup. It returns null only when no
    /// table is loaded.
    /// </summary>
    public static TrackNodeData GetTrack(int levelNum)
    {
        TrackNodeData data = null;
        if (_trackInfo != null)
        {
            int clampedLevel = Mathf.Clamp(levelNum, 0, _trackInfo.MaxLevel);
            int trackIndex = _trackInfo.LevelToTrack[clampedLevel];
            data = _trackInfo.Tracks[trackIndex];
        }
        return data;
    }

    public static PRTransform[] GetLevelCamNodes()
    {
        return LevelCameraNodes;
    }

    public static float[] GetLevelTPositions()
    {
        return LevelTPosition;
    }

    /// <summary>
    /// Checks the level against the spawned range, not against the world config. For example,
    /// FirstLevel 10 with 20 nodes accepts 10 through 29; with no world loaded it returns false.
    /// </summary>
    public static bool HasLevel(int levelNum)
    {
        int debugIndex = levelNum - FirstLevel;
        return LevelNodes != null && debugIndex >= 0 && debugIndex < LevelNodes.Length;
    }

    /// <summary>
    /// Out-of-range level numbers return the first or last node rather than failing; identity is
    /// returned only when no nodes exist.
    /// </summary>
    public static PRTransform GetLevelTransform(int levelNum)
    {
        PRTransform trans = PRTransform.identity;
        if (LevelNodes != null && LevelNodes.Length > 0)
        {
            int index = Mathf.Clamp(levelNum - FirstLevel, 0, LevelNodes.Length - 1);
            trans = LevelNodes[index];
        }
        return trans;
    }

    /// <summary>
    /// Clamped the same way as GetLevelTransform; it returns 0 when no parameters have been
    /// computed.
    /// </summary>
    public static float GetLevelT(int levelNum)
    {
        float t = 0f;
        if (LevelTPosition != null && LevelTPosition.Length > 0)
        {
            int index = Mathf.Clamp(levelNum - FirstLevel, 0, LevelTPosition.Length - 1);
            t = LevelTPosition[index];
        }
        return t;
    }

    /// <summary>
    /// Takes global, inclusive level numbers and converts them to array indices. Does nothing, not
    /// even raising the event, when no node prefab is set.
    /// </summary>
    public static void LoadLevelNodes(int first, int last)
    {
        GameObject nodePrefab = CommonStartup.instance.LevelNodePrefab;
        if (nodePrefab != null)
        {
            PRTransform[] transforms = GetLevelNodes();
            PRTransform[] camTransforms = GetLevelCamNodes();

            first -= FirstLevel;
            last -= FirstLevel;

            if (transforms != null && camTransforms != null)
            {
                for (int i = first; i <= last; ++i)
                {
                    if (i >= 0 && i < transforms.Length)
                    {
                        PRTransform trans = transforms[i];

                        // Names use the index within the world, so with FirstLevel 10, level 10 is
                        // keyed "level_1". The key check keeps overlapping ranges from spawning a
                        // node twice.
                        string name = "level_" + (i + 1);
                        if (!MapNodes.ContainsKey(name) && LevelNodePool != null)
                        {
                            GameObject node = LevelNodePool.Spawn(nodePrefab, trans.pos, trans.rot);
                            if (node != null)
                            {
                                node.name = name;
                                if (CommonStartup.CommonRoot != null)
                                {
                                    node.transform.SetParent(CommonStartup.CommonRoot.transform);
                                }

                                LevelNode comp = node.GetComponent<LevelNode>();
                                if (comp != null)
                                {
                                    // The node receives its global level number and the camera
                                    // transform at the same index.
                                    comp.Init((i + FirstLevel), camTransforms[i]);
                                    MapNodes.Add(name, comp);
                                }
                            }
                        }
                    }
                }
            }
            // Fires after every call, even when nothing new was spawned, and then re-places
            // chests, since chests need their nodes to exist.
            WorldEventManager.TriggerEvent(WorldEventType.NODES_LOADED);

            onProgressionEvent();
        }
    }


    #region PROGRESSION_EVENT

    /// <summary>
    /// The event parameter is ignored. With an active progression event, a chest is requested for
    /// each tier; without one, every chest is removed.
    /// </summary>
    static void onProgressionEvent(object param = null)
    {
        var pe = ServiceManager.SocialEventsManager.GetActiveEvent<ProgressionEvent>();
        if (pe != null)
        {
            for (int i = 0; i < pe.Tiers.Count; i++)
            {
                loadChestForTier(pe.Tiers[i]);
            }
        }
        else
        {
            destroyChests();
        }
    }

    /// <summary>
    /// Tier 2 maps to the medium chest, tier 3 to the high chest, and any other value, such as 1 or
    /// 4, to the low chest.
    /// </summary>
    static string getChestForIndex(int i)
    {
        string val = ""; //Gets the right chest for placement

        val += "PfChestLow.prefab";

        if (i == 2)
            val = "PfChestMedium.prefab";

        if (i == 3)
            val = "PfChestHigh.prefab";

        return val;
    }

    /// <summary>
    /// Skips tiers that are complete and already collected. The chest goes on the node for
    /// CalculatedLevel + 1. If that node is not spawned yet, nothing happens, and the next
    /// LoadLevelNodes call tries again.
    /// </summary>
    static void loadChestForTier(PETier tier)
    {
        if (tier != null)
        {
            if (tier.IsComplete == false || (tier.IsComplete == true && tier.Collected == false))
            {
                LevelNode levelNode = GetLevelNode(tier.CalculatedLevel + 1);

                if (levelNode != null)
                {
                    AssetLoader.Spawn<TrackLoader>(LoaderObject, getChestForIndex(tier.Tier), (chestObj) =>
                    {
                        // Spawns are asynchronous and this method can run several times before
                        // they finish, so a chest for a tier that already has one is despawned,
                        // keeping at most one per tier.
                        if (chestObj != null && !LevelChests.ContainsKey(tier.Tier))
                        {
                            //Hide the node sprite so we don't have node + chest
                            levelNode.ShowNodeSprite(false);

                            LevelChests.Add(tier.Tier, chestObj);
                            CardChestController controller = chestObj.GetComponent<CardChestController>();
                            if (controller != null)
                            {
                                controller.InitProgressionEventChest(tier.CalculatedLevel, levelNode);
                            }
                        }
                        else
                        {
                            AssetLoader.Despawn(LoaderObject, chestObj);
                        }
                    });
                }
            }
        }
    }

    /// <summary>
    /// Despawns through LoaderObject, so it must run while that object still exists; ShutdownWorld
    /// calls it before Shutdown destroys the loader.
    /// </summary>
    static void destroyChests()
    {
        foreach (var chest in LevelChests.Values)
        {
            if (chest != null)
        {
                AssetLoader.Despawn(LoaderObject, chest);
            }
        }
        LevelChests.Clear();
    }

    /// <summary>
    /// Despawns the tier's chest during the enumeration and removes the key only afterward, because
    /// changing a Dictionary while enumerating it throws.
    /// </summary>
    public static void RemoveChest(int tier)
    {
        if (LevelChests.ContainsKey(tier))
        {
            foreach (var key in LevelChests.Keys)
            {
                if (key == tier)
                {
                    AssetLoader.Despawn(LoaderObject, LevelChests[key]);
                }
            }

            LevelChests.Remove(tier);
        }
    }

    /// <summary>
    /// Deactivates every chest except the given tier's; ShowMapNodeUI passes -1 to hide them all.
    /// </summary>
    public static void HideOtherChests(int tier)
    {
        if (LevelChests != null)
            {
            foreach (var key in LevelChests.Keys)
                {
                if (key != tier)
                    {
                    if (LevelChests[key] != null)
                    {
                        LevelChests[key].SetActive(false);
                        }
                    }
                }
            }
        }

    /// <summary>
    /// Reactivates every tracked chest, undoing HideOtherChests.
    /// </summary>
    public static void ShowChests()
    {
        if (LevelChests != null)
            {
            foreach (var key in LevelChests.Keys)
                {
                if (LevelChests[key] != null)
                    {
                    LevelChests[key].SetActive(true);
                }
            }
        }
    }

    /// <summary>
    /// Returns the tier's CardChestController, or null if the tier has no chest or the chest lacks
    /// the component.
    /// </summary>
    public static CardChestController GetChest(int tier)
    {
        CardChestController chestController = null;
        GameObject chest = null;
        if (LevelChests.ContainsKey(tier))
        {
            foreach (var key in LevelChests.Keys)
            {
                if (key == tier)
                {
                    chest = LevelChests[key];
                    break;
                }
            }
        }

        if (chest != null)
        {
            chestController = chest.GetComponent<CardChestController>();
        }

        return chestController;
    }

    /// <summary>
    /// Returns the chest of the lowest tier present among 1 to 3; for example, with chests for
    /// tiers 2 and 3 it returns tier 2's. Tiers outside 1..3 are never returned.
    /// </summary>
    public static GameObject GetFirstChest()
    {
        GameObject firstChest = null;

        if (LevelChests != null && LevelChests.Count > 0)
        {
            for (int i = 1; i < 4; i++)
            {
                if (LevelChests.ContainsKey(i))
                {
                    firstChest = LevelChests[i];
                    break;
                }
            }
        }

        return firstChest;
    }

    #endregion

    /// <summary>
    /// Matches nodes by their global LevelNumber, inclusive. Keys are collected and removed after
    /// the loop, because the map cannot change while it is being enumerated.
    /// </summary>
    public static void UnloadLevelNodes(int first, int last)
    {
        List<string> deleteKeys = new List<string>();

        foreach (var pair in MapNodes)
        {
            if (pair.Value != null)
            {
                int levelNum = pair.Value.LevelNumber;
                if (levelNum >= first && levelNum <= last)
                {
                    LevelNodePool.Despawn(pair.Value.gameObject);
                    deleteKeys.Add(pair.Key);
                }
            }
        }

        for (int i = 0; i < deleteKeys.Count; ++i)
        {
            MapNodes.Remove(deleteKeys[i]);
        }
    }

    /// <summary>
    /// Calls Reset on each spawned node, skipping null entries.
    /// </summary>
    public static void ResetMapNodes()
    {
        foreach (KeyValuePair<string, LevelNode> v in MapNodes)
        {
            if (v.Value != null)
            {
                v.Value.Reset();
            }
        }
    }

    /// <summary>
    /// Shows or hides node UI, all chests and the coming-soon text together.
    /// </summary>
    public static void ShowMapNodeUI(bool show)
    {
        foreach (KeyValuePair<string, LevelNode> v in MapNodes)
        {
            v.Value.ShowUI(show);
        }

        if (show)
        {
            ShowChests();
        }
        else
        {
            HideOtherChests(-1);
        }

        ShowComingSoonText(show);
    }

    /// <summary>
    /// Acts only on nodes whose LevelNumber is below 20. All of them share the same 0.1 s delay,
    /// and the sound plays once if any node was revealed.
    /// </summary>
    public static void ShowIntroLevels(bool show = true)
    {
        float delay = 0.1f;
        bool playAudio = false;
        foreach (KeyValuePair<string, LevelNode> v in MapNodes)
        {
            if(v.Value.LevelNumber < 20)
            {
                if (show)
                {
                    v.Value.AnimReveal(delay);
                    playAudio = true;
                }
                else{
                    v.Value.AnimHide();
                }
            }
        }

        if (playAudio)
        {
            SoundManager.PlaySFX("level_nodes_appear", delay, null);
        }
    }

    /// <summary>
    /// The map is keyed by local name, so the node is found by a linear search on LevelNumber; it
    /// returns null if that level's node is not spawned.
    /// </summary>
    public static LevelNode GetLevelNode(int level)
    {
        MapNode node = null;

        foreach (KeyValuePair<string, LevelNode> v in MapNodes)
        {
            int levelNum = v.Value.LevelNumber;
            if (levelNum == level)
            {
                node = v.Value;
                break;
            }
        }

        return node as LevelNode;
    }

    /// <summary>
    /// Does nothing when there is no marker or the marker has no ComingSoonView child.
    /// </summary>
    static void ShowComingSoonText(bool show = true)
    {
        if (ComingSoonObject != null)
        {
            ComingSoonView view = ComingSoonObject.GetComponentInChildren<ComingSoonView>();

            if(view != null)
            {
                view.ShowText(show);
            }
        }
    }

    /// <summary>
    /// Returns null until the world's icon prefab has finished loading.
    /// </summary>
    public static Texture2D GetTaskIcon(string name)
    {
        Texture2D tex = null;
        if (IconList != null)
        {
            tex = IconList.GetIcon(name);
        }
        return tex;
    }

    #region Variables
    /// <summary>
    /// ShutdownWorld destroys the model of each entry here before clearing it.
    /// </summary>
    static Dictionary<string, TrackData> Tracks = new Dictionary<string, TrackData>();
    /// <summary>
    /// Spawned level nodes keyed "level_n", where n is the index within the world plus one.
    /// </summary>
    static Dictionary<string, LevelNode> MapNodes = new Dictionary<string, LevelNode>();

    /// <summary>
    /// Chests keyed by progression tier number, at most one per tier.
    /// </summary>
    static Dictionary<int, GameObject> LevelChests = new Dictionary<int, GameObject>();
    #endregion

    #region Members
    /// <summary>
    /// Parsed track table with LevelToTrack, Tracks and MaxLevel; Shutdown clears it.
    /// </summary>
    static TrackInfo _trackInfo = null;
    static bool _initialized = false;
    /// <summary>
    /// Spawns tracks, extras, icons and chests, and is also the object they are despawned through.
    /// </summary>
    static GameObject LoaderObject = null;
    static GameObject ComingSoonObject = null;
    static GameObject CurrentLightRig = null;
    public static GameObject LoaderWorldGate = null;
    /// <summary>
    /// Recreated by each Init and cleared by ShutdownWorld.
    /// </summary>
    public static PrefabPoolManager LevelNodePool = null;
    static TaskIconList IconList = null;
    #endregion

    #region Cache vars
    /// <summary>
    /// World-space layout built by LoadWorld and set back to null by ShutdownWorld. TrackNodes is
    /// indexed by local track slot; the arrays below are indexed by level number minus FirstLevel.
    /// </summary>
    static PRTransform[] TrackNodes = null;
    static PRTransform[] LevelNodes = null;
    static PRTransform[] LevelCameraNodes = null;
    static PRTransform[] SplineNodes = null;
    static float[] LevelTPosition = null;
    /// <summary>
    /// Set asynchronously by UpdateSkyClouds once the cloud prefab loads.
    /// </summary>
    public static SkyClouds SkyClouds = null;
    #endregion
}
