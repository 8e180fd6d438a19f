/*
 * Builds a small 3D scene for a dialog, such as a level's pregame, win or lose screen or a park
 * unlock, and renders it through the base controller's camera. InitScene maps the level type and
 * DialogType to a SceneData, which names an environment, a locator set, a light rig and optional
 * effects. It then starts an asynchronous park load, and the load's callback calls displayScene.
 * displayScene walks the locators and spawns the player animal, board animals, props and the magic
 * leaf, each parented to the loaded park model. PlayWinLeafAnimation later replays clips on the
 * stored board animals, and OnDestroy cancels tweens and despawns the park.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// Everything spawned here hangs off _envData.Model, so each async loader checks that the model
/// exists before it places anything.
/// </summary>
public class EnvDialogSceneController : BaseDialogSceneController 
{
 	/// <summary>
 	/// Invoked from LoadPlayerAnimal's spawn callback after the animal is set up. It fires even if
 	/// the prefab has no AnimalController.
 	/// </summary>
 	public readonly LANVANIAEvent<GameObject> PlayerAnimalLoadedEvent = new LANVANIAEvent<GameObject>();
    /// <summary>
    /// Invoked once per board animal, after it has been renamed, stored in _animObjects and had its
    /// locator animation started.
    /// </summary>
    public readonly LANVANIAEvent<GameObject> LevelTypeAnimalLoadedEvent = new LANVANIAEvent<GameObject>();
    
    /// <summary>
    /// The two leaf objects that RevealScene swings open and OnDestroy destroys.
    /// </summary>
    public GameObject LeavesL;
    public GameObject LeavesR;
	
	/// <summary>
	/// Shows the player's profile picture, placed and tweened by loadAvatar in pregame dialogs
	/// only.
	/// </summary>
	public MeshTextureUpdater TextureUpdater;
    
    /// <summary>
    /// Light rig prefabs that getSceneDataForLevelType hands to spawnLightRig. All park unlock
    /// cases use parakeetPregameLightRig, and marathon uses pathPregameLightRig.
    /// </summary>
    public GameObject frogPregameLightRig;
    public GameObject frogWinLightRig;
    public GameObject frogLoseLightRig;
    public GameObject pandaPregameLightRig;
    public GameObject pandaWinLightRig;
    public GameObject pandaLoseLightRig;
    public GameObject parakeetPregameLightRig;
    public GameObject parakeetWinLightRig;
    public GameObject parakeetLoseLightRig;
    public GameObject penguinPregameLightRig;
    public GameObject penguinWinLightRig;
    public GameObject penguinLoseLightRig;
	public GameObject pathPregameLightRig;
	public GameObject pathWinLightRig;
	public GameObject pathLoseLightRig;
    public GameObject racePregameLightRig;
    public GameObject raceWinLightRig;
    public GameObject raceLoseLightRig;

    /// <summary>
    /// Effects prefabs are used only by the race and path cases. Every other SceneData gets null
    /// effects.
    /// </summary>
    public GameObject racePregameEffects;
    public GameObject raceWinEffects;
    public GameObject raceLoseEffects;
    public GameObject pathPregameEffects;
    public GameObject pathWinEffects;
    public GameObject pathLoseEffects;

    /// <summary>
    /// Stays null when the level type is unknown or DialogType matches none of the level type's
    /// branches, and then InitScene loads nothing.
    /// </summary>
    protected SceneData _sceneData = null;
	protected string _levelType = null;
	/// <summary>
	/// Locator sets from SafariManager. displayScene uses the first set whose name equals
	/// _sceneData.LocatorsName.
	/// </summary>
	private DialogScene[] _sceneObjData;
	
	/// <summary>
	/// Its Model is filled in only by loadPark's callback, and its ModelUID is what OnDestroy
	/// despawns.
	/// </summary>
	private SafariData _envData = null;

	/// <summary>
	/// End locator of a park unlock camera, stored by displayScene and used as the camera tween
	/// target in LoadPlayerAnimal.
	/// </summary>
	private PRSTransform _camEnd = null;

	/// <summary>
	/// Animation found under the magic leaf. It is kept inactive until PlayWinLeafAnimation turns
	/// it on and plays a clip.
	/// </summary>
	private Animation _animLeafObject;
	

    // Used to allow for per level light rig customization
    // (e.g., we don't want the lighting to be the same on the race board as it is on the path)
    const string OVERRIDE_MATERIAL_PROPERTY = "_OverrideAmbientColor";

    /// <summary>
    /// Board animals in the order their spawn callbacks ran. PlayWinLeafAnimation numbers clips by
    /// this order.
    /// </summary>
    private List<GameObject> _animObjects = new List<GameObject>();


	/// <summary>
	/// Replaces the base OnEnable with an empty body. Scene setup starts only from an explicit
	/// InitScene call.
	/// </summary>
	public override void OnEnable() 
    {
		// nothing
	}

	/// <summary>
	/// Swings the left leaf 110 degrees about forward and the right leaf 110 degrees about minus
	/// forward, both over 0.4 seconds, so they part in opposite directions. Nothing happens unless
	/// both leaves are assigned.
	/// </summary>
	public void RevealScene()
	{
	    if (LeavesL != null && LeavesR != null)
	    {
	        LeanTween.rotateAround(LeavesL, Vector3.forward, 110f, 0.4f);
	        LeanTween.rotateAround(LeavesR, -Vector3.forward, 110f, 0.4f);
	    }
	}

	/// <summary>
	/// Entry point. It needs SceneCam, a RawImage on this object and a non-empty level type, and
	/// otherwise it only stores the level type. For win, lose and pregame scenes, DialogType must
	/// already be set, because getSceneDataForLevelType branches on it.
	/// </summary>
	public void InitScene(string levelType)
	{
		_levelType = levelType;
		
		_rawImage = GetComponent<UnityEngine.UI.RawImage>();
		
		if (_animObjects != null)
		{
			// Clearing this list means a second InitScene doesn't keep animals from an earlier
			// scene in the win animation loop.
			_animObjects.Clear();
		}

		if (SceneCam != null && _rawImage != null && !String.IsNullOrEmpty(_levelType)) 	
		{
			// Stupid unity inspector defaults
			SceneCam.clearFlags = CameraClearFlags.Depth;
			// An event mask of 0 stops this camera from sending mouse events to objects in the
			// dialog scene.
			SceneCam.eventMask = 0;
			SceneCam.allowHDR = false;
			SceneCam.allowMSAA = false;
			SceneCam.useOcclusionCulling = false;

			// Spawns the light rig and any effects as a side effect. For the park unlock level
			// types it also overwrites DialogType with "parkunlock".
			_sceneData = getSceneDataForLevelType(_levelType);
			
			if (_sceneData != null)
			{
                // Hands the spawned rig and effects to the base controller's fields before its
                // render setup runs.
                _lightRig = _sceneData.LightRig;
                _effects = _sceneData.Effects;

                initRenderTexture();
				scaleCamSize();

	            _envData = new SafariData("Dialog_Parks", "Dialog_Parks", _sceneData.EnvName);
	            if (_envData != null)
	            {	
	            	// Locators are fetched before the park load starts, so they are ready when the
	            	// load callback calls displayScene.
	            	_sceneObjData = SafariManager.GetDialogScenes(_sceneData.LocatorsName);
	                
	                loadPark();
	            }
			}
		}
	}

	/// <summary>
	/// Runs only after the park model exists. For the first locator set whose name matches and
	/// whose objects array isn't null, each object is routed by substrings of its name. The tests
	/// run in order: "player", then "camera", then board animal names, then props, then
	/// "magicLeaf". A name that matches an earlier test never reaches a later one. A matching set
	/// whose objects array is null doesn't stop the search.
	/// </summary>
	protected override void displayScene()
	{
		if (_sceneObjData != null && _sceneData != null && _envData != null && _envData.Model != null)
        {
			for (int jScene = 0; jScene < _sceneObjData.Length; jScene++)	// Scene. Not necessary for dialog yet.
	        {
				if (_sceneObjData[jScene] != null && _sceneObjData[jScene].name == _sceneData.LocatorsName)	// This only happens when there are parellel locator assets
				{
			        if (_sceneObjData[jScene].objects != null)
			        {
			        	for (int jObj = 0; jObj < _sceneObjData[jScene].objects.Length; jObj++)
			            {
			                DialogSceneObj sceneObj = _sceneObjData[jScene].objects[jObj];
			                
			                if (sceneObj != null)
			                {
			                	PRSTransform trans = sceneObj.trans;
			                
				                if (sceneObj.name.Contains("player"))
				                {
									// In park unlock scenes only locators whose names also contain
									// "Start" spawn the player. Every other dialog spawns one for
									// each player locator.
									if (DialogType == "parkunlock")
									{
										if (sceneObj.name.Contains("Start"))
										{
											LoadPlayerAnimal(trans);
										}
									}
									else
									{
										LoadPlayerAnimal(trans);
									}
				                }
				                else if (sceneObj.name.Contains("camera"))
				                {
									// In park unlock scenes the camera starts at the "Start"
									// locator. The "End" locator is kept for the tween that
									// LoadPlayerAnimal starts once the player loads.
									if (DialogType == "parkunlock")
									{
										if (sceneObj.name.Contains("Start"))
										{
											if (SceneCam != null)
											{
												// The camera is parented to the park first, and then
												// its world position and rotation are copied from
												// the locator.
												SceneCam.transform.SetParent(_envData.Model.transform);

							                	SceneCam.transform.position = trans.pos;
				                    			SceneCam.transform.rotation = trans.rot;
											}
										}
										else if (sceneObj.name.Contains("End"))
										{
											_camEnd = trans;
										}
									}
									else
									{
										if (SceneCam != null)
										{
											SceneCam.transform.SetParent(_envData.Model.transform);

											SceneCam.transform.position = trans.pos;
											SceneCam.transform.rotation = trans.rot;
										}
									}

									// Runs for every camera locator, after the camera has been
									// placed, because loadAvatar positions the picture relative to
									// the camera. It does nothing outside pregame dialogs.
									loadAvatar();
				                }
				                else if (isBoardAnimal(sceneObj.name))
								{
									string animationName = string.Empty;
									// Splits off an optional animation suffix. For example
									// "hare01_AN_Idle" gives ["hare01", "Idle"] and the animation
									// "Idle". A name with no "_AN_" or with two of them leaves the
									// animation empty.
									string[] splitDestName = sceneObj.name.Split(new string[] { "_AN_" }, StringSplitOptions.None);
									if (splitDestName.Length == 2)
									{
										animationName = splitDestName[1];
									}

									// isBoardAnimal and getAnimalName test the same substrings, so
									// every name routed here maps to a non-empty animal name.
									LoadLevelTypeAnimal(getAnimalName(sceneObj.name), animationName, trans);
				                }
				                else if (isProp(sceneObj.name))
								{
									string animationName = string.Empty;
									string[] splitDestName = sceneObj.name.Split(new string[] { "_AN_" }, StringSplitOptions.None);
									if (splitDestName.Length == 2)
									{
										animationName = splitDestName[1];
									}

									LoadProp(objectToPropname(sceneObj.name), animationName, trans);
				                }
								else if (sceneObj.name.Contains("magicLeaf"))
								{
									LoadMagicLeaf(trans);
								}
			                }
			            }
				        
				        break;
			        }
		        }
	        }
        }
	}
	
	/// <summary>
	/// Spawns the park prefab asynchronously through SafariManager's loader object. The callback
	/// finishes the scene setup and ends by calling displayScene.
	/// </summary>
	protected void loadPark()
    {
        if (_envData != null && !String.IsNullOrEmpty(_envData.PrefabName))
        {
            string prefabFullName = SafariManager.FullPrefabName(_envData.PrefabName);

			// The UID returned here is what OnDestroy passes to AssetLoader.Despawn.
			_envData.ModelUID = AssetLoader.Spawn<SafariLoader>(SafariManager.LoaderObject, prefabFullName, (trackObj) => 
            {
                // The this != null check uses Unity's destroyed-object comparison, so a callback
                // that arrives after this controller is destroyed does nothing.
                if (trackObj != null && this != null)
                {
                    MeshRenderer[] meshRenderers = trackObj.GetComponentsInChildren<MeshRenderer>();

                    foreach (MeshRenderer mr in meshRenderers)
                    {
                        Material meshMat = mr.material;     // Creates a material instance assigned to this mesh renderer
                        // The ambient override is applied only when the scene has a light rig,
                        // which is the same condition SetObjectDialogMaterials uses for
                        // characters.
                        if (meshMat != null && _sceneData != null && _sceneData.LightRig != null)
                        {
                            meshMat.SetColor(OVERRIDE_MATERIAL_PROPERTY, GameConfig.instance.Environment.DialogSceneEnvAmbientColor);
                        }
                    }

                    // Model is assigned before displayScene runs, because displayScene and every
                    // loader check it.
                    _envData.Model = trackObj;

                    Util.SetLayerAll(_envData.Model, LayerMask.NameToLayer("DialogScene")); 

                    _envData.Model.transform.position = _envData.ParkOffset;

                    if (_sceneData.Effects != null)
                    {
                        // The effects object is moved under the park at its local origin, which
                        // places it wherever ParkOffset puts the park.
                        _sceneData.Effects.transform.SetParent(_envData.Model.transform);
                        _sceneData.Effects.transform.localPosition = Vector3.zero;
                    }

					// Every spawn of animals, props and the camera starts from here, so nothing is
					// placed until the park has loaded.
					displayScene();
                }
                else // it timed out
                {
                    Log.Warning(typeof(TrackManager), "Dialog Scene Track " + prefabFullName + " failed to load. Loading placeholder.");
                }
            });
        }
    }
	
	/// <summary>
	/// Pregame only. When the config flag is on, it picks an image loader: the social profile if
	/// connected, else the client's profile picture if JamSocialEnabled is set, else no image. The
	/// picture is placed 16 units in front of the camera, 0.45 up and 1.1 to the left, and starts 1
	/// unit along world x from there. After a 1 second delay it eases into place over 1 second.
	/// </summary>
	private void loadAvatar()
	{
		if (TextureUpdater != null && DialogType == "pregame")
		{
			if (GameConfig.instance.UI.ProfilePicInDialogScene)
			{
				TextureUpdater.gameObject.SetActive(true);

				TextureUpdater.transform.SetParent(_envData.Model.transform);
				
				// Scale is local to the park model it was just parented to.
				TextureUpdater.transform.localScale = new Vector3(0.4f, 0.4f, 0.4f);

                if (ServiceManager.SocialService.IsSocialConnected && ServiceManager.SocialService.MyProfile != null)
                {
                    TextureUpdater.SetImageFromLoader(ServiceManager.SocialService.MyProfile.ImageLoader);
                }
                else if (GameConfig.instance.Mode.JamSocialEnabled)
                {
                    TextureUpdater.SetImageFromLoader(ServiceManager.PlayerDisplayDataTracker.GetProfilePictureLoader(ServiceManager.M3AClient.ClientId));
                }

				Vector3 posEnd = SceneCam.transform.position + SceneCam.transform.forward*16f + SceneCam.transform.up*0.45f + SceneCam.transform.right*-1.1f;
				
				TextureUpdater.transform.position = posEnd + new Vector3(1f, 0f, 0f);

				LeanTween.move(TextureUpdater.gameObject, posEnd, 1f).setEase(LeanTweenType.easeOutExpo).setDelay(1f);
			}
			else
			{
				TextureUpdater.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Maps the level type, and for most types also DialogType, to a SceneData. A rig or effects
	/// object is instantiated only for the branch that matches. The path cases reuse the race
	/// environments with their own path locators, and marathon ignores DialogType. An unknown level
	/// type logs an error and returns null.
	/// </summary>
	private SceneData getSceneDataForLevelType(string levelType)
	{
		SceneData sceneData = null;

		// Could also live in GameConfig/ChestController. Not sure here.. For new levels we'll have to update Prefabs (one more place to update).
		switch (levelType)
		{
			case "parkS_unlock":
			{
                // The park unlock cases set DialogType themselves. displayScene and
                // LoadPlayerAnimal later branch on the value "parkunlock".
                DialogType = "parkunlock";
				sceneData = new SceneData("UnlockPark_Special_Env", "UnlockPark_Special_Locators", spawnLightRig(parakeetPregameLightRig), null);
				break;
			}
			case "park2_unlock":
			{
                DialogType = "parkunlock";
				sceneData = new SceneData("UnlockPark_B_Env", "UnlockPark_B_Locators", spawnLightRig(parakeetPregameLightRig), null);
				break;
			}
			case "park3_unlock":
			{
                DialogType = "parkunlock";
				sceneData = new SceneData("UnlockPark_C_Env", "UnlockPark_C_Locators", spawnLightRig(parakeetPregameLightRig), null);
				break;
			}
			case "path":
			{
				if (DialogType == "lose")
				{
					sceneData = new SceneData("Dialog_Race_Lose_Env", "Dialog_Path_Lose_Locators", spawnLightRig(pathLoseLightRig),  spawnEffectsPF(pathLoseEffects));
				}
				else if (DialogType == "win")
				{
					sceneData = new SceneData("Dialog_Race_Win_Env", "Dialog_Path_Win_Locators", spawnLightRig(pathWinLightRig),  spawnEffectsPF(pathWinEffects));
				}
				else if (DialogType == "pregame")
				{
					sceneData = new SceneData("Dialog_Race_PreGame_Env", "Dialog_Path_PreGame_Locators", spawnLightRig(pathPregameLightRig),  spawnEffectsPF(pathPregameEffects));
				}
				break;
			}
			case "race":
			{
				if (DialogType == "lose")
				{
					sceneData = new SceneData("Dialog_Race_Lose_Env", "Dialog_Race_Lose_Locators", spawnLightRig(raceLoseLightRig),  spawnEffectsPF(raceLoseEffects));
				}
				else if (DialogType == "win")
				{
					sceneData = new SceneData("Dialog_Race_Win_Env", "Dialog_Race_Win_Locators", spawnLightRig(raceWinLightRig), spawnEffectsPF(raceWinEffects));
				}
				else if (DialogType == "pregame")
				{
					sceneData = new SceneData("Dialog_Race_PreGame_Env", "Dialog_Race_PreGame_Locators", spawnLightRig(racePregameLightRig),  spawnEffectsPF(racePregameEffects));
				}
				break;
			}
			case "marathon":
			{
				sceneData = new SceneData("Dialog_Race_PreGame_Env", "Dialog_Race_Marathon_Locators", spawnLightRig(pathPregameLightRig), null);
				break;
			}
			case "waffle":
			{
				if (DialogType == "lose")
				{
					sceneData = new SceneData("Dialog_Panda_Lose_Env", "Dialog_Panda_Lose_Locators", spawnLightRig(pandaLoseLightRig), null);
				}
				else if (DialogType == "win")
				{
					sceneData = new SceneData("Dialog_Panda_Win_Env", "Dialog_Panda_Win_Locators", spawnLightRig(pandaWinLightRig), null);
				}
				else if (DialogType == "pregame")
				{
					sceneData = new SceneData("Dialog_Panda_PreGame_Env", "Dialog_Panda_PreGame_Locators", spawnLightRig(pandaPregameLightRig), null);
				}
				break;
			}
			case "gold":
			{
				if (DialogType == "lose")
				{
					sceneData = new SceneData("Dialog_Penguin_Lose_Env", "Dialog_Penguin_Lose_Locators", spawnLightRig(penguinLoseLightRig), null);
				}
				else if (DialogType == "win")
				{
					sceneData = new SceneData("Dialog_Penguin_Win_Env", "Dialog_Penguin_Win_Locators", spawnLightRig(penguinWinLightRig), null);
				}
				else if (DialogType == "pregame")
				{
					sceneData = new SceneData("Dialog_Penguin_PreGame_Env", "Dialog_Penguin_PreGame_Locators", spawnLightRig(penguinPregameLightRig), null);
				}
				break;
			}
			case "hippo":
			{
				if (DialogType == "lose")
				{
					sceneData = new SceneData("Dialog_Frog_Lose_Env", "Dialog_Frog_Lose_Locators", spawnLightRig(frogLoseLightRig), null);
				}
				else if (DialogType == "win")
				{
					sceneData = new SceneData("Dialog_Frog_Win_Env", "Dialog_Frog_Win_Locators", spawnLightRig(frogWinLightRig), null);
				}
				else if (DialogType == "pregame")
				{
					sceneData = new SceneData("Dialog_Frog_PreGame_Env", "Dialog_Frog_PreGame_Locators", spawnLightRig(frogPregameLightRig), null);
				}
				break;
			}
			case "pop":
			{
				if (DialogType == "lose")
				{
					sceneData = new SceneData("Dialog_Parakeet_Lose_Env", "Dialog_Parakeet_Lose_Locators", spawnLightRig(parakeetLoseLightRig), null);
				}
				else if (DialogType == "win")
				{
					sceneData = new SceneData("Dialog_Parakeet_Win_Env", "Dialog_Parakeet_Win_Locators", spawnLightRig(parakeetWinLightRig), null);
				}
				else if (DialogType == "pregame")
				{
					sceneData = new SceneData("Dialog_Parakeet_PreGame_Env", "Dialog_Parakeet_PreGame_Locators", spawnLightRig(parakeetPregameLightRig), null);
				}
				break;
			}
			default:
			{
				Log.Error(typeof(EnvDialogSceneController), "Could not find scene for dialog");
				break;
			}
		}

		return sceneData;
	}

    /// <summary>
    /// Instantiates the prefab, or logs a warning and returns null if none is assigned. loadPark
    /// then skips reparenting the null effects.
    /// </summary>
    private GameObject spawnEffectsPF(GameObject prefab)
    {
        GameObject obj = null;

        if (prefab != null)
        {
            obj = GameObject.Instantiate(prefab);
        }
        else
        {
            Log.Warning(this, "Dialog scene effects prefab not attached!");
        }

        return obj;
    }

	/// <summary>
	/// Spawns the player's favorite creature with its favorite hat at the locator's world pose.
	/// Nothing loads if no favorite is set or the animal has no prefab name.
	/// </summary>
	public void LoadPlayerAnimal(PRSTransform trans)
	{
		string animalName = PlayerState.GetFavoriteCreature();
		if (!String.IsNullOrEmpty(animalName))
		{
			AnimalData animalData = AnimalConfig.instance.GetAnimal(animalName);
			if (animalData != null && !String.IsNullOrEmpty(animalData.PrefabName))
			{
				AssetLoader.Spawn<AssetLoader>(gameObject, animalData.PrefabName, (animObj) => 
	            {
	                if (animObj != null && this != null)
	                {
						SetObjectDialogMaterials(animObj);

						AnimalController animController = animObj.GetComponent<AnimalController>();

						Util.SetLayerAll(animObj, LayerMask.NameToLayer("DialogScene"));

						if (animController != null && _envData != null && _envData.Model != null)
						{
							animController.transform.SetParent(_envData.Model.transform);

	                        animController.transform.position = trans.pos;
		                    animController.transform.rotation = trans.rot;
		                    animController.transform.localScale = trans.scale;

	                        // Appearance is applied after parenting and posing. The two false
	                        // flags are passed as they stand.
	                        animController.UpdateAppearance(animalName, PlayerState.GetFavoriteHat(animalName), false, false);

							switch(DialogType)
							{
								case "parkunlock":
								{
									// camera moves in here
									if (SceneCam != null)
									{
										// Uses the End locator that displayScene stored while
										// walking the camera locators, and moves the camera over
										// 1.35 seconds.
										LeanTween.move(SceneCam.gameObject, _camEnd.pos, 1.35f);
									}
									// player pops/roars in after camera moves up forward
									animController.PregameIntro();

			                    	if (_envData.Model.transform != null)
									{
										// Unity's Destroy is deferred to the end of the frame, so
										// childCount and the child indices stay stable while this
										// loop removes the "_Effects" children.
										for (int jIndex = 0; jIndex < _envData.Model.transform.childCount; jIndex++)
										{
											Transform child = _envData.Model.transform.GetChild(jIndex);
											if (child != null && child.name.Contains("_Effects"))
											{
												Destroy(child.gameObject);
											}
										}
									}
									break;
								}
								case "pregame":	// LEVEL STARTS
								{
									animController.PregameIntro();
									break;
								}
							}
						}

						// Fires whenever the spawn succeeded and this controller is alive, whether
						// or not an AnimalController was found.
						PlayerAnimalLoadedEvent.Invoke(animObj);
	                }
	            });
			}
		}
	}

	/// <summary>
	/// Loads the fixed magic leaf prefab at the locator with unit scale. Its Animation object is
	/// hidden so the leaf appears only when PlayWinLeafAnimation plays it.
	/// </summary>
	private void LoadMagicLeaf(PRSTransform trans)
	{
		AssetLoader.Spawn<AssetLoader>(gameObject, "pfmagicLeaf_3D.prefab", (go) =>
		{
			if (go != null && _envData != null && _envData.Model != null)
			{
				Util.SetLayerAll(go, LayerMask.NameToLayer("DialogScene"));

				go.transform.SetParent(_envData.Model.transform);

                go.transform.position = trans.pos;
				go.transform.rotation = trans.rot;
				go.transform.localScale = Vector3.one;

				_animLeafObject = go.GetComponentInChildren<Animation>();
				if (_animLeafObject != null)
				{
					_animLeafObject.gameObject.SetActive(false);
				}
			}
		});
	}

	/// <summary>
	/// Plays a win clip on every stored board animal and a level-specific clip on the magic leaf.
	/// Level types without a case, such as marathon or the park unlocks, log an error.
	/// </summary>
	public void PlayWinLeafAnimation()
	{
		if (_animObjects != null && _levelType != null && !string.IsNullOrEmpty(_levelType))
		{
			switch (_levelType)
			{
				case "path":
				{
					for (int jAnimObj = 0; jAnimObj < _animObjects.Count; jAnimObj++)
					{
						playAnim(_animObjects[jAnimObj] , "DialogPathWinLeaf01");
					}

					if (_animLeafObject != null)
					{
						_animLeafObject.gameObject.SetActive(true);
						_animLeafObject.Play("DialogPathWinLeaf01");
					}
					break;
				}
				case "race":
				{
					for (int jAnimObj = 0; jAnimObj < _animObjects.Count; jAnimObj++)
					{
						playAnim(_animObjects[jAnimObj] , "DialogRaceWinLeaf01");
					}

					if (_animLeafObject != null)
					{
						_animLeafObject.gameObject.SetActive(true);
						_animLeafObject.Play("DialogRaceWinLeaf01");
					}
					break;
				}
				case "waffle":
				{
					for (int jAnimObj = 0; jAnimObj < _animObjects.Count; jAnimObj++)
					{
						playAnim(_animObjects[jAnimObj] , "DialogWinLeaf01");
					}

					if (_animLeafObject != null)
					{
						_animLeafObject.gameObject.SetActive(true);
						_animLeafObject.Play("DialogPandaLeaf01");
					}
					break;
				}
				case "gold":
				{
					// Non-baby penguins always get "DialogWinLeaf01", and babies are numbered in
					// list order. For example [penguin, baby_penguin, baby_penguin] gives 01, 01,
					// 02.
					int babyAnimIndex = 1;
					for (int jAnimObj = 0; jAnimObj < _animObjects.Count; jAnimObj++)
					{
						string animName = "01";
						
						// This works because LoadLevelTypeAnimal renamed each object to its animal
						// name, such as "baby_penguin".
						if (_animObjects[jAnimObj] != null && _animObjects[jAnimObj].name.Contains("baby"))
						{
							animName = "0" + babyAnimIndex;	// choose different penguin anims for container and front row penguin
							babyAnimIndex++;
						}

						playAnim(_animObjects[jAnimObj] , "DialogWinLeaf" + animName);
					}

					if (_animLeafObject != null)
					{
						_animLeafObject.gameObject.SetActive(true);
						_animLeafObject.Play("DialogPenguinLeaf01");
					}
					break;
				}
				case "hippo":
				{
					// Each animal gets a clip by its position in the list. Three frogs give
					// DialogWinLeaf01, 02 and 03.
					int frogAnimIndex = 1;
					for (int jAnimObj = 0; jAnimObj < _animObjects.Count; jAnimObj++)
					{
						string animName = "0" + frogAnimIndex;
						frogAnimIndex++;

						playAnim(_animObjects[jAnimObj] , "DialogWinLeaf" + animName);
					}

					if (_animLeafObject != null)
					{
						_animLeafObject.gameObject.SetActive(true);
						_animLeafObject.Play("DialogFrogLeaf01");
					}
					break;
				}
				case "pop":
				{
					int parakeetAnimIndex = 1;
					for (int jAnimObj = 0; jAnimObj < _animObjects.Count; jAnimObj++)
					{
						string animName = "0" + parakeetAnimIndex;
						parakeetAnimIndex++;

						playAnim(_animObjects[jAnimObj] , "DialogWinLeaf" + animName);
					}

					if (_animLeafObject != null)
					{
						_animLeafObject.gameObject.SetActive(true);
						_animLeafObject.Play("DialogParakeetLeaf01");
					}
					break;
				}
				default:
				{
					Log.Error(typeof(EnvDialogSceneController), "Could not find scene for dialog");

					break;
				}
			}
		}
	}

	/// <summary>
	/// Spawns a prop at the locator and scales the locator's scale by 100. It looks for an Animator
	/// on the root first, then in children, and plays the named state on layer 0 only if that state
	/// exists.
	/// </summary>
	public void LoadProp(string propName, string animationName, PRSTransform trans)
	{
		AssetLoader.Spawn<BoardAnimalLoader>(gameObject, propName, (propObj) => 
        {
            if (propObj != null && _envData != null && _envData.Model != null)
            {
				SetObjectDialogMaterials(propObj);

				Util.SetLayerAll(propObj, LayerMask.NameToLayer("DialogScene"));

				propObj.transform.SetParent(_envData.Model.transform);

                propObj.transform.position = trans.pos;
                propObj.transform.rotation = trans.rot;
                propObj.transform.localScale = trans.scale * 100f;

                Animator anim = propObj.GetComponent<Animator>();
                if (anim == null)
                {
                	anim = propObj.GetComponentInChildren<Animator>();
                }

                // An empty animation name, meaning the locator had no "_AN_" suffix, leaves the
                // prop on its default state.
                if (anim != null && animationName != string.Empty)
                {
					if (anim.HasState(0, Animator.StringToHash(animationName)))
					{
						anim.Play(animationName);
					}
					else
					{
						Log.Warning(this, "Unable to find mechanim state " + animationName + ". Make sure the Maya locator naming matches the mechanim.");
					}
                }
            }
        });
	}

	/// <summary>
	/// Spawns a board animal at the locator's world position and rotation. Its scale is a fixed 100
	/// and ignores the locator's scale.
	/// </summary>
	public void LoadLevelTypeAnimal(string animalName, string animationName, PRSTransform trans)
	{
		AnimalData animalData = AnimalConfig.instance.GetAnimal(animalName);
		if (animalData != null && !String.IsNullOrEmpty(animalData.PrefabName))
		{
			AssetLoader.Spawn<AssetLoader>(gameObject, animalData.PrefabName, (animObj) => 
            {
                if (animObj != null && this != null && _envData != null && _envData.Model != null)
                {
					SetObjectDialogMaterials(animObj);

					Util.SetLayerAll(animObj, LayerMask.NameToLayer("DialogScene"));

					animObj.transform.SetParent(_envData.Model.transform);

                    animObj.transform.position = trans.pos;
                    animObj.transform.rotation = trans.rot;
                    animObj.transform.localScale = Vector3.one * 100f;
					
					animObj.transform.name = animalName;	// we use this to detect the frog/parakeets in the stands. less than ideal 

					if (_animObjects != null)
					{
						// The list is what PlayWinLeafAnimation later drives, so only animals that
						// finished loading get win clips.
						_animObjects.Add(animObj);
					}

					modifyAnimal(animObj, animalName);	// Used for different objects depending on outcome of dialog
					
					playAnim(animObj, animationName);

					LevelTypeAnimalLoadedEvent.Invoke(animObj);
                }
            });
		}
	}

	/// <summary>
	/// Swaps in dialog materials with the character ambient color, but only when the scene has a
	/// light rig.
	/// </summary>
	private void SetObjectDialogMaterials(GameObject inObject)
	{
		MeshMaterialController meshMaterialController = inObject.GetComponent<MeshMaterialController>();
		if (meshMaterialController != null && _sceneData != null && _sceneData.LightRig != null)
		{
			meshMaterialController.AssignDialogMaterials(GameConfig.instance.Environment.DialogSceneCharacterAmbientColor);
		}
	}

	/// <summary>
	/// Only a frog in a lose dialog is changed, getting its sad texture. All other animals are left
	/// as spawned.
	/// </summary>
	private void modifyAnimal(GameObject animObj, string animalName)
	{
		switch (animalName)
		{
			case "parakeet":
			case "tortoise":
			case "hare":
			case "panda":
			case "baby_penguin":
			{
				break;
			}
			case "frog":
			{
				if (DialogType == "lose")
				{
					HippoFrogCreature hippoFrogCreature = animObj.GetComponent<HippoFrogCreature>();
					if (hippoFrogCreature != null)
					{
						hippoFrogCreature.SetSadTexture();
					}
				}
				break;
			}
			default:
			{
				break;
			}
		}
	}
	
	/// <summary>
	/// Substring tests, so any locator name containing one of these words counts as a board animal.
	/// </summary>
	private bool isBoardAnimal(string name)
	{
		return (name.Contains("penguin") ||
				name.Contains("hare") ||
				name.Contains("panda") ||
				name.Contains("parakeet") ||
				name.Contains("parrot") ||		// repurposed because the other parakeets aren't there
				name.Contains("baby_penguin") ||
				name.Contains("tortoise") ||
				name.Contains("frog") ||
				name.Contains("hippo")
			   );
	}
	
	/// <summary>
	/// Order matters. "baby_penguin" is tested before "penguin", so "baby_penguin02" maps to
	/// baby_penguin. "parrot" maps to frog, and "parakeet" becomes parakeet_social in connect
	/// dialogs.
	/// </summary>
	private string getAnimalName(string name)
	{
		string animalName = string.Empty;
		if (name.Contains("baby_penguin"))
		{
			animalName = "baby_penguin";
		}		
		else if (name.Contains("hare"))
		{
			animalName = "hare";
		}
		else if (name.Contains("panda"))
		{
			animalName = "panda";
		}
        else if (name.Contains("parakeet"))
		{
			animalName = "parakeet";
			
			if (DialogType == "connect")
			{
				animalName = "parakeet_social";
			}
		}
		else if (name.Contains("frog"))
		{
			animalName = "frog";
		}
		else if (name.Contains("hippo"))
		{
			animalName = "hippo";
		}
		else if (name.Contains("parrot")) // repurposed because the other parakeets aren't there
		{
			animalName = "frog";
		}
		else if (name.Contains("penguin"))
		{
			animalName = "penguin";
		}
		else if (name.Contains("tortoise"))
		{
			animalName = "tortoise";
		}

		return animalName;
	}

	/// <summary>
	/// Must stay in step with objectToPropname, which maps the same three words to prefab names.
	/// </summary>
	private bool isProp(string name)
	{
		return (name.Contains("waffle") ||
				name.Contains("trophy") ||
				name.Contains("barrel")
			   );
	}
	
	/// <summary>
	/// First match wins, so a name containing both "waffle" and "barrel" loads the waffle pile.
	/// </summary>
	private string objectToPropname(string name)
	{
		string propName = string.Empty;
		if (name.Contains("waffle"))
		{
			propName = "PfWafflePile.prefab";
		}	
		else if (name.Contains("trophy"))
		{
			propName = "PfTrophy.prefab";
		}	
		else if (name.Contains("barrel"))
		{
			propName = "PfBarrel.prefab";
		}

		return propName;
	}

    /// <summary>
    /// Tweens are cancelled before their targets are destroyed, so LeanTween holds no tween on a
    /// destroyed object. The park is despawned through the same loader object and UID used to spawn
    /// it.
    /// </summary>
    public override void OnDestroy ()
	{
        base.OnDestroy();
        
		if (TextureUpdater != null)
		{
			LeanTween.cancel(TextureUpdater.gameObject);

			Destroy(TextureUpdater.gameObject);
		}
		
		if (LeavesL != null)
		{
			LeanTween.cancel(LeavesL);
			Destroy(LeavesL);
		}

		if (LeavesR != null)
		{
			LeanTween.cancel(LeavesR);
			Destroy(LeavesR);
		}

        if (_envData != null)
        {
            AssetLoader.Despawn(SafariManager.LoaderObject, _envData.ModelUID);
        }
	}
}

/// <summary>
/// Holds one dialog scene's choice: environment name, locator set name, the spawned light rig
/// instance and the spawned effects instance, which may be null.
/// </summary>
public class SceneData
{
    public string EnvName;
    public string LocatorsName;
    public GameObject LightRig;
    public GameObject Effects;

    public SceneData(string env, string loc, GameObject lightRig, GameObject effects)
    {
        EnvName = env;
        LocatorsName = loc;
        LightRig = lightRig;
        Effects = effects;
    }
}
